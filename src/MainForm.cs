/*
 * Builds fixed-size grids and selector lists at startup, restores link ranges and the CSV folder
 * and file name from a shift-jis settings file in the working directory, and writes them back when
 * the end button is pressed. The serial-port controls switch between an open and a closed layout.
 * The chosen link range on each side (manual or auto) decides which grid rows are tinted and which
 * addresses the bulk read and write loops visit. Several handlers return at once while
 * s_ChangeDisable_flag is true, so init and grouped checkbox changes can set controls quietly and
 * then refresh once. Resizing keeps each control's gap to the form height at the value captured
 * during init.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace STW_SequenceProg
{
    //***********************************************************************
    // MainForm ACLASS
    //-------------------------------------
    public partial class MainForm : Form
    {

        private int s_StwModelChkStr = 1;
        private string s_StwNoneName = "-----";
        /// <summary>
        /// Filled into StwModelName_cmb in this order; the entry equal to s_StwNoneName sits at
        /// index 4.
        /// </summary>
        private string[] s_StwModelName = { "9801", "9802", "9803", "9804", "-----", "9901", "9902", "9903", "9904" } ;
        /// <summary>
        /// Index 0 is the unset text, so a unit combobox's SelectedIndex equals the scanner number
        /// reported by a search (0 unset, 1 S1, 2 S2); Set_SearchScannner relies on this by
        /// assigning the number straight to SelectedIndex.
        /// </summary>
        private string[] s_StwScannerName = { "-----", "S1", "S2" };
        // [0]:UNIT1, [1]:UNIT2, [2]:UNIT3, [3]:UNIT4
        // [値0]:UNIT未設定, [値1]:S1, [値2]:S2
        private int[] s_StwSearchScan = new int[4];

        private string s_StwFuncACW = "ACW";
        private string s_StwFuncDCW = "DCW";
        private string s_StwFuncIR = "IR";
        private string s_StwFuncGB = "GB";




        private int      s_ManuSelAddr = (-1) ;
        /// <summary>
        /// -1 means no auto row is selected; the auto read skips its backup step then, and loading
        /// a CSV resets it to -1.
        /// </summary>
        private int      s_AutoSelAddr = -1 ;
        /// <summary>
        /// While true, Set_SelectScanUnit, Stw_StateViewSet and STW_Link_StateUpdate return at
        /// once.
        /// </summary>
        private bool     s_ChangeDisable_flag ;
        private bool     s_ComError ;
        // 初期表示サイズと、各部品の高さとの差
        private int      s_MainFormDef_Width, s_MainFormDef_Height, s_MainControl_Height, s_ManuSelectTbl_Height ;
        private int      s_ManuSeqTbl_Height, s_AutoSeqTbl_Height, s_SelectControl_Height ;
        // STW Link 範囲 (0起算)
        private int      s_ManuLinkAddr_L, s_ManuLinkAddr_H, s_AutoLinkAddr_L, s_AutoLinkAddr_H ;
        private int      s_StwModelType, s_StwModelUnit ;
        private int      s_StepMax = 16 ;       // オートシーケンス1行のステップ数
        /// <summary>
        /// Bounds the auto read and write loops, which index AutoSeqTbl_dgv rows; SetupInit always
        /// adds exactly 100 rows, so this must not exceed 100.
        /// </summary>
        private int      s_AutoSeqMax = 100 ;   // オートシーケンス行数
        private ComboBox[]  s_Set_ScanUnit_cmb ;
        private ComboBox[,] s_Edit_Scan_cmb ;
        private Button[]    s_Edit_Allx_bt ;

    public MainForm()
    {
      // The control arrays can only be built after InitializeComponent has created the controls,
      // and must exist before SetupInit, which indexes s_Set_ScanUnit_cmb.
      InitializeComponent();
      // 各TAB内の部品を 配列化
      this.ArraySetOfControlPanelOfAllTabt() ;
      // FormMain の初期化
      this.SetupInit() ;
    }
    /// <summary>
    /// 各TAB内の部品を 配列化
    /// </summary>
    /// <returns></returns>
        private void ArraySetOfControlPanelOfAllTabt() {

        // Unit Selectコンボボックス
        s_Set_ScanUnit_cmb = new ComboBox[] {
                           Set_ScanUnit1_cmb ,
                           Set_ScanUnit2_cmb ,
                           Set_ScanUnit3_cmb ,
                           Set_ScanUnit4_cmb 
                           } ;

        // Edit画面 Scan Selectコンボボックス
        s_Edit_Scan_cmb = new ComboBox[,] {
                       { Edit_Scan11_cmb,Edit_Scan12_cmb,Edit_Scan13_cmb,Edit_Scan14_cmb ,
                         Edit_Scan15_cmb,Edit_Scan16_cmb,Edit_Scan17_cmb,Edit_Scan18_cmb },
                       { Edit_Scan21_cmb,Edit_Scan22_cmb,Edit_Scan23_cmb,Edit_Scan24_cmb ,
                         Edit_Scan25_cmb,Edit_Scan26_cmb,Edit_Scan27_cmb,Edit_Scan28_cmb },
                       { Edit_Scan31_cmb,Edit_Scan32_cmb,Edit_Scan33_cmb,Edit_Scan34_cmb ,
                         Edit_Scan35_cmb,Edit_Scan36_cmb,Edit_Scan37_cmb,Edit_Scan38_cmb },
                       { Edit_Scan41_cmb,Edit_Scan42_cmb,Edit_Scan43_cmb,Edit_Scan44_cmb ,
                         Edit_Scan45_cmb,Edit_Scan46_cmb,Edit_Scan47_cmb,Edit_Scan48_cmb }
                       } ;
        // Edit画面 AllX Set Button
        s_Edit_Allx_bt = new Button[] {
                       Edit_ScanAllx01_bt  , Edit_ScanAllx02_bt ,
                       Edit_ScanAllx03_bt  , Edit_ScanAllx04_bt
                       } ;
    }
    //******************
    // 画面全体のinit.
    //******************
        private void SetupInit() {
        // Raised for the whole init so change events fired while items and texts are set do not
        // start scanner or link-view updates.
        this.s_ChangeDisable_flag = true ;
        // Every grid gets 15-pixel rows before any rows are added, so all 100 rows use this
        // height.
        this.ManuSeqMainTbl_dgv.RowTemplate.Height = 15 ;
        this.ManuSeqEditTbl_dgv.RowTemplate.Height = 15 ;
        this.AutoSeqTbl_dgv.RowTemplate.Height     = 15 ;
        this.TestPgSeqTbl_dgv.RowTemplate.Height   = 15 ;
        this.ManuSelectTbl_dgv.RowTemplate.Height  = 15 ;
        // lbl Of GBV の初期化
        Edit_GBV_lbl.Top = Edit_Ramp_txt.Top ;
        // TAB内の初期化
        for( int i = 0 ; i < 100 ; i++ ) {
          this.ManuSeqMainTbl_dgv.Rows.Add() ;
          ManuSeqMainTbl_dgv[0,i].Value = (i+1).ToString("D3") ;
          this.ManuSeqEditTbl_dgv.Rows.Add() ;
          ManuSeqEditTbl_dgv[0,i].Value = (i+1).ToString("D3") ;
          this.AutoSeqTbl_dgv.Rows.Add() ;
          AutoSeqTbl_dgv[0,i].Value = (i+1).ToString("D3") ;
          this.ManuSelectTbl_dgv.Rows.Add() ;
          ManuSelectTbl_dgv[0,i].Value = (i+1).ToString("D3") ;
        }
        // The step grid gets s_StepMax (16) rows numbered "1" to "16" without zero padding.
        for( int i = 0 ; i < s_StepMax ; i++ ) {
          this.TestPgSeqTbl_dgv.Rows.Add() ;
          TestPgSeqTbl_dgv[0,i].Value = (i+1).ToString() ;
        }
        for( int i = 0 ; i < s_StwModelName.Length ; i++ )
          StwModelName_cmb.Items.Add( s_StwModelName[ i ] ) ;
        // The shown text matches the list entry at index 4.
        StwModelName_cmb.Text = s_StwNoneName ;

        int i1 ;
        // Each of the four unit comboboxes gets the scanner list and shows the unset text (item
        // 0), then its Edit row of scan comboboxes is rebuilt through Edit_Init_ScanCmb.
        for( int i = 0 ; i < 4 ; i++ ) {
          for( i1 = 0 ; i1 < s_StwScannerName.Length ; i1++ )
            s_Set_ScanUnit_cmb[ i ].Items.Add( s_StwScannerName[ i1 ] ) ;
          s_Set_ScanUnit_cmb[ i ].Text = s_StwNoneName ;
          Edit_Init_ScanCmb( i ) ;
        }

        // The Edit frequency starts at "60" and each utility combobox at its first item.
        Edit_Freq_cmb.Text       = "60" ;

        Edit_UtilArc_cmb.SelectedIndex  = 0 ;
        Edit_UtilPass_cmb.SelectedIndex = 0 ;
        Edit_UtilFail_cmb.SelectedIndex = 0 ;
        Edit_UtilHold_cmb.SelectedIndex = 0 ;
        Edit_UtilGnd_cmb.SelectedIndex  = 0 ;

        Edit_InitFunction() ;    // Edit画面に使用するファンクションを初期化
        //
        s_MainFormDef_Width      = this.Width ;
        s_MainFormDef_Height     = this.Height ;        // 初期表示サイズ
        s_MainControl_Height     = s_MainFormDef_Height - MainControl_tab.Height ;
        s_ManuSelectTbl_Height   = s_MainFormDef_Height - ManuSelectTbl_dgv.Height ;
        s_ManuSeqTbl_Height      = s_MainFormDef_Height - ManuSeqEditTbl_dgv.Height ;
        s_AutoSeqTbl_Height      = s_MainFormDef_Height - AutoSeqTbl_dgv.Height ;
        s_SelectControl_Height   = s_MainFormDef_Height - SelectControl_tab.Height ;
        //
        this.s_ChangeDisable_flag = false ;
        AutoSeqTbl_dgv.CurrentCell    = AutoSeqTbl_dgv[2,0] ;  // Manu Selectテーブルでboder表示させない為
        Auto_StepEditModeSetting() ;                           // Editモード、ステップ計算
        //
        ComPort_OpenMode( false ) ;         // 通信ポートオープン状態でなし
        Set_InitFileName() ;                // CSVファイル名初期化
        // フォルダ、CSVファイル名とモデル名を取得
        Stg_LoadFile() ;                    // stgファイル情報読み込み
        // Auto選択時、第４TAB　自動読込ボタンが押されているか
        Edit_AutoReadChk_buttonSet() ;
  }


    /// <summary>
    /// Returns the window to the width and height captured in SetupInit and to normal state.
    /// </summary>
    private void DefaultDispSize_bt_Click( object sender, EventArgs e ) {
      this.Width  = s_MainFormDef_Width ;
      this.Height = s_MainFormDef_Height ;
      this.WindowState = FormWindowState.Normal ;
    }
    //------------


    //
    private void MainForm_Resize( object sender, EventArgs e ) {
      this.Set_MainFormResize() ;
    }
    /// <summary>
    /// The height is clamped to at least 500. The manual grids and main tab always follow the form
    /// height. The auto grid and select tab grow only when the wide-view box is checked on select
    /// tab 0, with the scale label height added, and otherwise go back to their init heights.
    /// Example: default 700 with an auto grid of 400 gives a gap of 300; at 900 with a 20-pixel
    /// label the grid becomes 920 - 300 = 620.
    /// </summary>
    private void Set_MainFormResize() {
      int aHeight = Size.Height ;
      if( aHeight < 500 ) aHeight = 500 ;
      MainControl_tab.Height   = aHeight - s_MainControl_Height ;
      ManuSeqEditTbl_dgv.Height = aHeight - s_ManuSeqTbl_Height ;
      ManuSelectTbl_dgv.Height = aHeight - s_ManuSelectTbl_Height ;
      if( this.SelectControl_WidthView_chk.Checked && this.SelectControl_tab.SelectedIndex == 0 ) {
        aHeight += this.ViewHight_Scale_lbl.Height ;
        AutoSeqTbl_dgv.Height    = aHeight - s_AutoSeqTbl_Height ;
        SelectControl_tab.Height = aHeight - s_SelectControl_Height ;
      }
      else {
        aHeight = s_MainFormDef_Height ;
        AutoSeqTbl_dgv.Height = aHeight - s_AutoSeqTbl_Height ;
        SelectControl_tab.Height = aHeight - s_SelectControl_Height ;
      }
    }
    //
    private void SelectControl_WidthView_chk_CheckedChanged( object sender, EventArgs e ) {
      this.Set_MainFormResize() ;
    }
    //
    private void EndApplication_bt_Click( object sender, EventArgs e ) {
      // The port is closed and the settings written before the form closes.
      Close_SerialPort( false ) ;
      Stg_SaveFile() ;
      this.Close() ;
    }
    //
    //
    /// <summary>
    /// stgファイル情報読み込み
    /// </summary>
    private void Stg_LoadFile() {
      // The settings file lives in the current working directory; when it is absent the defaults
      // from Set_InitFileName stay.
      string aPath = Directory.GetCurrentDirectory() + @"\stw.stg" ;
      if( !File.Exists( aPath ) ) return ;
      StreamReader sr = null ;
      try {
        // Lines are applied one by one as read, so a bad number, or a value outside a
        // NumericUpDown's range (its setter throws), stops reading; values set before it stay and
        // the reader is closed in the catch.
        FileStream f = new FileStream( aPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite ) ;
        sr = new StreamReader( f, Encoding.GetEncoding( "shift-jis" ) ) ;
        while( 0 <= sr.Peek() ) Read_StgFile( sr.ReadLine() ) ;
        sr.Close() ;
      }
      catch {
        if( sr != null ) sr.Close() ;
      }
    }
    /// <summary>
    /// stgファイルの読み込んだ文字を解析
    /// </summary>
    /// <param name="str">読み込んだ文字</param>
    private void Read_StgFile( string str ) {
      // A folder or file name may hold commas, so it is taken whole from after the key's comma.
      string[] aCsv = str.Split( ( ',' ) ) ;
      // Lines without a comma are ignored, as are unknown keys; keys match case-sensitively.
      if( aCsv.Length < 2 ) return ;
      switch( aCsv[ 0 ] ) {
        case "FolderName" :
                            // An empty value leaves the box unchanged; e.g. "FolderName,C:\a,b"
                            // gives "C:\a,b".
                            if( 0 < aCsv[ 1 ].Length )
                              FolderName_txt.Text = str.Substring( str.IndexOf( ',' ) + 1 ) ;
                            break;
        case "FileName" :
                            if( 0 < aCsv[ 1 ].Length )
                              FileName_txt.Text = str.Substring( str.IndexOf( ',' ) + 1 ) ;
                            break;
        case "ManuLinkNo" :
                            // Needs the key plus six numbers: start and end of ranges 1, 2 and 3
                            // in that order; extra fields are ignored.
                            if( 6 < aCsv.Length ) {
                              Manu_STW_No1S_num.Value = decimal.Parse( aCsv[ 1 ] ) ;
                              Manu_STW_No1E_num.Value = decimal.Parse( aCsv[ 2 ] ) ;
                              Manu_STW_No2S_num.Value = decimal.Parse( aCsv[ 3 ] ) ;
                              Manu_STW_No2E_num.Value = decimal.Parse( aCsv[ 4 ] ) ;
                              Manu_STW_No3S_num.Value = decimal.Parse( aCsv[ 5 ] ) ;
                              Manu_STW_No3E_num.Value = decimal.Parse( aCsv[ 6 ] ) ;
                            }
                            break;
        case "AutoLinkNo" :
                            if( 6 < aCsv.Length ) {
                              Auto_STW_No1S_num.Value = decimal.Parse( aCsv[ 1 ] ) ;
                              Auto_STW_No1E_num.Value = decimal.Parse( aCsv[ 2 ] ) ;
                              Auto_STW_No2S_num.Value = decimal.Parse( aCsv[ 3 ] ) ;
                              Auto_STW_No2E_num.Value = decimal.Parse( aCsv[ 4 ] ) ;
                              Auto_STW_No3S_num.Value = decimal.Parse( aCsv[ 5 ] ) ;
                              Auto_STW_No3E_num.Value = decimal.Parse( aCsv[ 6 ] ) ;
                            }
                            break;
      }
    }
    /// <summary>
    /// stgファイルへ値を書き込み
    /// </summary>
    private void Stg_SaveFile() {
      // The file is overwritten, not appended.
      string aPath = Directory.GetCurrentDirectory() + @"\stw.stg" ;
      StreamWriter sw = null ;
      try {
        sw = new StreamWriter( aPath, false, Encoding.GetEncoding( "shift_jis" ) ) ;
        sw.WriteLine( "FolderName," + FolderName_txt.Text ) ;
        sw.WriteLine( "FileName," + FileName_txt.Text ) ;
        // Read_StgFile expects the key followed by six comma-separated numbers in exactly this
        // start/end order, so the write order here must match it.
        sw.Write("ManuLinkNo") ;
        DecimalDataWrite( Manu_STW_No1S_num.Value, sw ) ;
        DecimalDataWrite( Manu_STW_No1E_num.Value, sw ) ;
        DecimalDataWrite( Manu_STW_No2S_num.Value, sw ) ;
        DecimalDataWrite( Manu_STW_No2E_num.Value, sw ) ;
        DecimalDataWrite( Manu_STW_No3S_num.Value, sw ) ;
        DecimalDataWrite( Manu_STW_No3E_num.Value, sw ) ;
        sw.Write( System.Environment.NewLine );

        sw.Write("AutoLinkNo") ;
        DecimalDataWrite( Auto_STW_No1S_num.Value, sw ) ;
        DecimalDataWrite( Auto_STW_No1E_num.Value, sw ) ;
        DecimalDataWrite( Auto_STW_No2S_num.Value, sw ) ;
        DecimalDataWrite( Auto_STW_No2E_num.Value, sw ) ;
        DecimalDataWrite( Auto_STW_No3S_num.Value, sw ) ;
        DecimalDataWrite( Auto_STW_No3E_num.Value, sw ) ;
        sw.Write( System.Environment.NewLine );

        sw.Close() ;
      }
      catch {
        // A write failure is swallowed, so the file may be left partly written.
        if( sw != null ) sw.Close() ;
      }
    }


    //***************************************************************
    // 第１TAB
    //--------------------------------------------------------------
    //
    private void StwModelName_cmb_SelectedIndexChanged( object sender, EventArgs e ) {
      // A new model re-initialises the Edit functions.
      Edit_InitFunction() ;
    }
    //**********************
    // Scanner UNIT SELECT
    //----------------------
    private void Set_ScanUnit1_cmb_SelectedIndexChanged( object sender, EventArgs e ) {
      Set_SelectScanUnit( 0 ) ;
    }
    private void Set_ScanUnit2_cmb_SelectedIndexChanged( object sender, EventArgs e ) {
      Set_SelectScanUnit( 1 ) ;
    }
    private void Set_ScanUnit3_cmb_SelectedIndexChanged( object sender, EventArgs e ) {
      Set_SelectScanUnit( 2 ) ;
    }
    private void Set_ScanUnit4_cmb_SelectedIndexChanged( object sender, EventArgs e ) {
      Set_SelectScanUnit( 3 ) ;
    }
    //
    private void Set_SelectScanUnit( int unit ) {
      // Ignored during init and while grouped updates hold the flag.
      if( this.s_ChangeDisable_flag ) return ;
      Edit_Init_ScanCmb( unit ) ;
    }
    //
    private void Set_SearchScannner() {
      // The reply is split on commas into one scanner number per unit. With fewer than four fields
      // all units stay 0 (unset), and a non-numeric field throws from int.Parse.
      string s = this.Query_SerialData( "GSB:SCAN?" ).Trim() ;
      string[] aList = s.Split( (',') ) ;
      int i ;
      this.s_StwSearchScan[0] = 0 ;
      this.s_StwSearchScan[1] = 0 ;
      this.s_StwSearchScan[2] = 0 ;
      this.s_StwSearchScan[3] = 0 ;
      if( 3 < aList.Length ) {
        this.s_StwSearchScan[0] = int.Parse( aList[0] ) ;
        this.s_StwSearchScan[1] = int.Parse( aList[1] ) ;
        this.s_StwSearchScan[2] = int.Parse( aList[2] ) ;
        this.s_StwSearchScan[3] = int.Parse( aList[3] ) ;
      }
      // Set_Seatch_Scanner 入力
      Search_ScanNo1_lbl.Text = (0<s_StwSearchScan[0]) ? "S"+s_StwSearchScan[0].ToString() : "" ;
      Search_ScanNo2_lbl.Text = (0<s_StwSearchScan[1]) ? "S"+s_StwSearchScan[1].ToString() : "" ;
      Search_ScanNo3_lbl.Text = (0<s_StwSearchScan[2]) ? "S"+s_StwSearchScan[2].ToString() : "" ;
      Search_ScanNo4_lbl.Text = (0<s_StwSearchScan[3]) ? "S"+s_StwSearchScan[3].ToString() : "" ;
      for( i = 0 ; i < 4 ; i++ ) {
        // The scanner number becomes the combobox index directly; a number above 2 is beyond the
        // three list items and throws. The change may also fire Set_SelectScanUnit, and
        // Edit_Init_ScanCmb is then called again explicitly.
        this.s_Set_ScanUnit_cmb[ i ].SelectedIndex = this.s_StwSearchScan[ i ] ;
        Edit_Init_ScanCmb( i ) ;
      }
    }
    //********************************************************************************
    // 機器通信設定
    //--------------------------------------------------------------
    //
    private void ComPortSearch_bt_Click( object sender, EventArgs e ) {
      // The port list is rebuilt from the system's current port names and the form returns to the
      // closed layout.
      ComPort_lst.Items.Clear() ;
      string[] aPorts = System.IO.Ports.SerialPort.GetPortNames() ;
      for( int i = 0 ; i < aPorts.Length ; i++ ) {
        ComPort_lst.Items.Add( aPorts[ i ] ) ;
      }
      ComPort_OpenMode( false ) ;
    }
    private void ComPort_lst_SelectedIndexChanged( object sender, EventArgs e ) {
      // Picking a port re-runs the closed layout, which enables the open button now that an index
      // is selected.
      ComPort_OpenMode( false ) ;
    }
    private void ComPort_Open_bt_Click( object sender, EventArgs e ) {
      // The link and debug groups follow the open result, and unit selection is locked while the
      // port is open.
      StwLinkSetting_grp.Enabled = Open_SerialPort() ;
      DebugLink_grp.Enabled = StwLinkSetting_grp.Enabled ;
      UnitSel_grp.Enabled = StwLinkSetting_grp.Enabled ? false : true ;
    }
    private void ComPort_Close_bt_Click( object sender, EventArgs e ) {
      Close_SerialPort( true ) ;
    }
    //通信ポート状態に応じて変化させる処理
    private void ComPort_OpenMode( bool flg ) {
      // flg true is the open layout. Only the close button follows flg; the search, list, load and
      // connect-type controls take its inverse. The open button also needs a selected port.
      // Whatever flg is, the link group and debug group end disabled, all link checkboxes are
      // cleared and unit selection is re-enabled.
      ComPort_Close_bt.Enabled = flg ;      // 閉じるボタン
      flg = flg ? false : true ;            // それ以外は〔開く〕の逆の動作
      ComPortSearch_bt.Enabled = flg ;
      ComPort_lst.Enabled      = flg ;
      Set_LoadFile_bt.Enabled  = flg ;
      ConnectType( flg ) ;
      ComPort_Open_bt.Enabled  = (ComPort_lst.SelectedIndex < 0) ? false : flg ;
      //
      StwLinkSetting_grp.Enabled = false ;
      STW_AllLink_chk.Checked    = false ;
      Manu_STW_Rlink_chk.Checked = false ;
      Manu_STW_Wlink_chk.Checked = false ;
      Auto_STW_Rlink_chk.Checked = false ;
      Auto_STW_Wlink_chk.Checked = false ;
      DebugLink_grp.Enabled      = false ;
      Stw_StateViewSet() ;      
      UnitSel_grp.Enabled = true ;
    }
    //
    private void ConnectType_rd_CheckedChanged( object sender, EventArgs e ) {
      // ComPortSearch_bt is enabled only in the closed layout, so the connect-type controls stay
      // locked while a port is open.
      ConnectType( ComPortSearch_bt.Enabled ) ;
    }
    /// <summary>
    /// The rate list is usable only when RS-232C is chosen and the controls are enabled; choosing
    /// USB forces the rate list back to its first entry.
    /// </summary>
    private void ConnectType( bool flg ) {
      UsbConnect_rd.Enabled    = flg ;
      Rs232cConnect_rd.Enabled = flg ;
      RateConnect_lst.Enabled  = Rs232cConnect_rd.Checked ? flg : false ;
      if( UsbConnect_rd.Checked )
        RateConnect_lst.SelectedIndex = 0 ;
    }


    //***************************************************************
    // 第２TAB
    //--------------------------------------------------------------
    // STW Access State View Set
    //  s-read label Color White Black状態（＝機器と接続していない状態）に View Text = 灰色
    /* 例）Auto_STW_Num_lbl*/
    //--------------------------------------------------------------
    private void Stw_StateViewSet() {
      // Skipped while init or a grouped checkbox update holds the flag.
      if( this.s_ChangeDisable_flag ) return ;
      //
      Manu_STW_R_lbl.Enabled   = Manu_STW_Rlink_chk.Checked ;
      Manu_STW_W_lbl.Enabled   = Manu_STW_Wlink_chk.Checked ;
      Manu_STW_Num_lbl.Enabled = (Manu_STW_Rlink_chk.Checked || Manu_STW_Wlink_chk.Checked) ? true : false ;
      Manu_AccessNo_lbl.Enabled= Manu_STW_Num_lbl.Enabled ;
      Auto_STW_R_lbl.Enabled   = Auto_STW_Rlink_chk.Checked ;
      Auto_STW_W_lbl.Enabled   = Auto_STW_Wlink_chk.Checked ;
      Auto_STW_Num_lbl.Enabled = (Auto_STW_Rlink_chk.Checked || Auto_STW_Wlink_chk.Checked) ? true : false ;
      Auto_AccessNo_lbl.Enabled= Auto_STW_Num_lbl.Enabled ;
      //
      Manu_STW_R_lbl.BackColor   = Manu_STW_R_lbl.Enabled ? this.DebugView_chk.BackColor : this.EndApplication_bt.BackColor ;
      Manu_STW_W_lbl.BackColor   = Manu_STW_W_lbl.Enabled ? this.DebugView_chk.BackColor : this.EndApplication_bt.BackColor ;
      Manu_STW_Num_lbl.BackColor = Manu_STW_Num_lbl.Enabled ? this.DebugView_chk.BackColor : this.EndApplication_bt.BackColor ;
      Manu_AccessNo_lbl.BackColor= Manu_STW_Num_lbl.BackColor ;
      Auto_STW_R_lbl.BackColor   = Auto_STW_R_lbl.Enabled ? this.DebugView_chk.BackColor : this.EndApplication_bt.BackColor ;
      Auto_STW_W_lbl.BackColor   = Auto_STW_W_lbl.Enabled ? this.DebugView_chk.BackColor : this.EndApplication_bt.BackColor ;
      Auto_STW_Num_lbl.BackColor = Auto_STW_Num_lbl.Enabled ? this.DebugView_chk.BackColor : this.EndApplication_bt.BackColor ;
      Auto_AccessNo_lbl.BackColor= Auto_STW_Num_lbl.BackColor ;
      //
      this.SetStwAccessLabel( 0 )  ;
      int aSt  = 0 ;
      int aEt = 0 ;
      // Besides filling st and et, this stores the zero-based manual range, and the call with 10
      // below stores the auto range.
      Stw_LinkUseAddr( 0, ref aSt, ref aEt ) ;
      Manu_STW_Num_lbl.Text = aSt.ToString() + " - " + aEt.ToString() ;
      Stw_LinkColorSet( this.ManuSeqEditTbl_dgv, aSt, aEt, Manu_STW_Num_lbl.Enabled ) ;
      Stw_LinkUseAddr( 10, ref aSt, ref aEt ) ;
      Auto_STW_Num_lbl.Text = aSt.ToString() + " - " + aEt.ToString() ;
      Stw_LinkColorSet( this.AutoSeqTbl_dgv,     aSt, aEt, Auto_STW_Num_lbl.Enabled ) ;
    }

    /// <summary>
    /// Grid rows are numbered 1 to 100, so row index i-1 is tinted when i lies in st to et and flg
    /// is true; e.g. st 5 and et 8 tint indices 4 to 7. Every other row goes white. It assumes the
    /// grid has at least 100 rows.
    /// </summary>
    private void Stw_LinkColorSet( DataGridView tbl, int st, int et, bool flg ) {
      for( int i = 1 ; i <= 100 ; i++ ) {
        tbl[ 0, i-1 ].Style.BackColor = ( st <= i && i <= et && flg != false  ) ? this.DebugView_chk.BackColor : Color.White ;
      }
    }
    /// <summary>
    /// Mode 0 picks manual range 1, 2 or 3 from the radio buttons, and mode 10 auto range 11, 12 or
    /// 13. Range 3 is the fallback when neither of the first two radios is checked. An unmatched
    /// code gives 1 to 100.
    /// </summary>
    private void Stw_LinkUseAddr( int mode, ref int st, ref int et ) {
      switch( mode ) {
      case 00 : if( this.Manu_STW_No1_rd.Checked ) mode = 01 ;
                else if( this.Manu_STW_No2_rd.Checked ) mode = 02 ;
                else mode = 03 ;
                break ;
      case 10 : if( this.Auto_STW_No1_rd.Checked ) mode = 11 ;
                else if( this.Auto_STW_No2_rd.Checked ) mode = 12 ;
                else mode = 13 ;
                break ;
      }
      switch( mode ) {
      case 01 : st = (int)Manu_STW_No1S_num.Value ;
                et = (int)Manu_STW_No1E_num.Value ;
                break ;
      case 02 : st = (int)Manu_STW_No2S_num.Value ;
                et = (int)Manu_STW_No2E_num.Value ;
                break ;
      case 03 : st = (int)Manu_STW_No3S_num.Value ;
                et = (int)Manu_STW_No3E_num.Value ;
                break ;
      case 11 : st = (int)Auto_STW_No1S_num.Value ;
                et = (int)Auto_STW_No1E_num.Value ;
                break ;
      case 12 : st = (int)Auto_STW_No2S_num.Value ;
                et = (int)Auto_STW_No2E_num.Value ;
                break ;
      case 13 : st = (int)Auto_STW_No3S_num.Value ;
                et = (int)Auto_STW_No3E_num.Value ;
                break ;
      default : st = 1 ; et = 100 ;
                break ;
      }
      int aNum ;
      // Reversed bounds are swapped, e.g. 20 and 5 become 5 and 20.
      if( et < st ) {
        aNum = st ;
        st   = et ;
        et   = aNum ;
      }
      // The stored bounds are zero-based. Any code at or above 10, including an unmatched one,
      // writes the auto fields.
      if( mode < 10 ) {
        s_ManuLinkAddr_L = st - 1 ;
        s_ManuLinkAddr_H = et - 1 ;
      }
      else {
        s_AutoLinkAddr_L = st - 1 ;
        s_AutoLinkAddr_H = et - 1 ;
      }
    }

    private void STW_AllLink_chk_CheckedChanged( object sender, EventArgs e ) {
      // The flag makes the link-update paths return at once while the four boxes change, so the
      // state is refreshed only once afterwards.
      this.s_ChangeDisable_flag = true ;
      Manu_STW_Rlink_chk.Checked = STW_AllLink_chk.Checked ;
      Manu_STW_Wlink_chk.Checked = STW_AllLink_chk.Checked ;
      Auto_STW_Rlink_chk.Checked = STW_AllLink_chk.Checked ;
      Auto_STW_Wlink_chk.Checked = STW_AllLink_chk.Checked ;
      this.s_ChangeDisable_flag = false ;
      this.STW_Link_StateUpdate() ;
      Edit_AutoReadChk_buttonSet() ;
      // The all-link box takes the active colour when checked, and otherwise the manual read box's
      // colour.
      STW_AllLink_chk.BackColor = STW_AllLink_chk.Checked ? this.DebugView_chk.BackColor : Manu_STW_Rlink_chk.BackColor ;
    }
    private void STW_Link_State_CheckedChanged( object sender, EventArgs e ) {
        this.STW_Link_StateUpdate() ;
    }


    private void STW_Link_StateUpdate() {
      if( this.s_ChangeDisable_flag ) return ;
      this.Stw_StateViewSet() ;
      // With auto read on, the current manual row is read again so the editor matches the new link
      // state.
      if( Edit_AutoRead_chk.Checked ) ManuSeqNowCursolDataUpdate() ;
      Edit_AutoReadChk_buttonSet() ;
    }

    //
    private void ErrorChecking_bt_Click( object sender, EventArgs e ) {
      // The device's error reply is shown after a leading space.
      ErrorText_lbl.Text = " " + this.Query_SerialData( "SYSTem:ERRor?" ) ;
    }
    private void ClearError_bt_Click( object sender, EventArgs e ) {
      // Sends "*cls" to the device, then clears the shown error.
      this.Set_SerialData( "*cls" ) ;
      ErrorText_lbl.Text = "" ;
    }
    
    // Read Write Progress Set
    private void Init_ReadWriteAccProgres( int max ) {
      // Value is zeroed before Maximum changes so it can never exceed a smaller new maximum.
      this.ReadWriteAcc_pgb.Value = 0 ;
      this.ReadWriteAcc_pgb.Maximum = max ;
      this.ReadWriteAcc_pgb.Visible = true ;
    }
    //
    private void Manu_STW_AllRead_bt_Click( object sender, EventArgs e ) {
      // The 1-based inclusive range sets the count and the loop reads zero-based addresses; e.g. 3
      // to 5 reads addresses 2, 3 and 4 with a progress maximum of 3. Manual mode is set once
      // before the loop and the tables are refreshed after it.
      int st = 0 ;
      int et = 0 ;
      int progCount = 0 ;
      this.SetStwAccessLabel( 1 ) ;
      Stw_LinkUseAddr( 00, ref st, ref et ) ;
      this.Init_ReadWriteAccProgres( et - st + 1 ) ;
      this.Set_StwManuMode() ;
      while( st <= et ) {
        this.Get_StwManuData( st-1 ) ;
        st++ ;
        this.ReadWriteAcc_pgb.Value = ++progCount ;
      }
      this.ManuSeq_Main2AllTable() ;
      this.ReadWriteAcc_pgb.Visible = false ;
      this.SetStwAccessLabel( 0 ) ;
    }
    /// <summary>
    /// Same range and address mapping as the manual read, writing instead; "*cls" is sent after the
    /// last write.
    /// </summary>
    private void Manu_STW_AllWrite_bt_Click( object sender, EventArgs e ) {
      int st = 0 ;
      int et = 0 ;
      int progCount = 0 ;
      this.SetStwAccessLabel( 2 ) ;
      Stw_LinkUseAddr( 00, ref st, ref et ) ;
      this.Init_ReadWriteAccProgres( et - st + 1 ) ;
      this.Set_StwManuMode() ;
      while( st <= et ) {
        this.Set_StwManuData( st-1 ) ;
        st++ ;
        this.ReadWriteAcc_pgb.Value = ++progCount ;
      }
      this.Set_SerialData( "*cls" ) ;
      this.ReadWriteAcc_pgb.Visible = false ;
      this.SetStwAccessLabel( 0 ) ;
    }
    /// <summary>
    /// Every auto row is visited and its column-0 number, e.g. "007" parsed as 7, decides whether
    /// it falls in the range. Only rows in range are read and counted for progress. Afterwards the
    /// selected row, if any, is backed up and step edit mode is recalculated.
    /// </summary>
    private void Auto_STW_AllRead_bt_Click( object sender, EventArgs e ) {
      int aNo = 0;
      int st  = 0 ;
      int et  = 0 ;
      int progCount = 0 ;
      this.SetStwAccessLabel( 1 ) ;
      Stw_LinkUseAddr( 10, ref st, ref et ) ;
      this.Init_ReadWriteAccProgres( et - st + 1 ) ;
      this.Set_StwAutoMode() ;
      for( int addr = 0 ; addr < s_AutoSeqMax ; addr++ ) {
        // Column 0 must hold a number; SetupInit fills every row, and an empty cell would throw
        // here.
        aNo = int.Parse( AutoSeqTbl_dgv[0,addr].Value.ToString() ) ;
        if( st <= aNo && aNo <= et ) {
          this.Get_StwAutoData( addr ) ;
          this.ReadWriteAcc_pgb.Value = ++progCount ;
        }
      }
      if( 0 <= s_AutoSelAddr ) this.Buckup_AutoSeqDataOne( s_AutoSelAddr ) ;
      this.ReadWriteAcc_pgb.Visible = false ;
      this.Auto_StepEditModeSetting() ;
      this.SetStwAccessLabel( 0 ) ;
    }
    private void Auto_STW_AllWrite_bt_Click( object sender, EventArgs e ) {
      int st = 0 ;
      int et = 0 ;
      int progCount = 0 ;
      this.SetStwAccessLabel( 2 ) ;
      Stw_LinkUseAddr( 10, ref st, ref et ) ;
      this.Init_ReadWriteAccProgres( et - st + 1 ) ;
      this.Set_StwAutoMode() ;
      // Unlike the auto read, rows are chosen by the counter 1 to s_AutoSeqMax rather than by the
      // column-0 text, and written at zero-based address aNo-1.
      for( int aNo = 1 ; aNo <= s_AutoSeqMax ; aNo++ ) {
        if( st <= aNo && aNo <= et ) {
          this.Set_StwAutoData( aNo-1 ) ;
          this.ReadWriteAcc_pgb.Value = ++progCount ;
        }
      }
      this.ReadWriteAcc_pgb.Visible = false ;
      this.SetStwAccessLabel( 0 ) ;
    }


    //***********************************************************
    // 第３TAB
    //-----------------------------------------------------------
    // 
    // Default Click
    private void Set_DefautFileName_bt_Click( object sender, EventArgs e ) {
      Set_InitFileName() ;
    }
    /// <summary>
    /// Defaults to the working directory and a fixed CSV file name.
    /// </summary>
    private void Set_InitFileName() {
      FolderName_txt.Text = Directory.GetCurrentDirectory() ;
      FileName_txt.Text   = "STW-TestPattern.csv" ;
    }

    // Folder Out Check
    private void FolderName_txt_DragDrop( object sender, DragEventArgs e ) {
      // The first dropped item that is an existing directory is used; dropped files are ignored.
      if( e.Data.GetDataPresent( DataFormats.FileDrop ) ) {
        string[] aPaths = (string[])e.Data.GetData( DataFormats.FileDrop ) ;
        foreach( string onePath in aPaths ) {
          if( Directory.Exists( onePath ) ) {
            ((TextBox)sender).Text = this.CheckStringEndCode( onePath ) ;
            break ;
          }
        }
      }
    }

    private void FolderName_txt_DragEnter( object sender, DragEventArgs e ) {
      // Every drag is accepted here; DragDrop does the filtering.
      e.Effect = DragDropEffects.All ;
    }
    //
    private string CheckStringEndCode( string str ) {
      // The string must not be empty, as Substring(-1, 1) throws. Only one backslash is stripped,
      // so "C:\a\\" becomes "C:\a\".
      int chkLen = str.Length ;
      if( str.Substring( chkLen - 1, 1 ) == @"\" )
        return str.Substring( 0, chkLen - 1 ) ;
        return str ;
    }
    //
    private void FolderName_txt_KeyPress( object sender, KeyPressEventArgs e ) {
      // Enter only checks the folder and warns if it is missing; the text is left unchanged.
      if( e.KeyChar == '\r' ){
        SaveFolder_Check() ;
      }
    }
    private void SaveFolder_Check() {
      if( !Directory.Exists( FolderName_txt.Text ) )
        MessageBox.Show( "There is not folder.", "",
                         MessageBoxButtons.OK, MessageBoxIcon.Error ) ;
    }

    //
    private void Set_LoadFile_bt_Click( object sender, EventArgs e ) {
      string aPath = this.CsvFileName_OpenDialog( FolderName_txt.Text, FileName_txt.Text ) ;
      // An empty path means the dialog was cancelled, and nothing changes.
      if( aPath == "" ) return ;
      // The chosen path is split at its last directory separator into folder and file name so
      // both boxes show the file actually opened.
      int idx = aPath.LastIndexOf( Path.DirectorySeparatorChar ) ;
      FolderName_txt.Text = aPath.Substring( 0, idx ) ;
      FileName_txt.Text   = aPath.Substring( idx+1 ) ;
      //
      StreamReader sr = null ;
      try {
        // Each line is parsed as read. Then the scan comboboxes and tables are rebuilt, and the
        // auto selection is reset to -1 before the current auto row is backed up and the Edit view
        // is loaded.
        FileStream f = new FileStream( aPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite ) ;
        sr = new StreamReader( f, Encoding.GetEncoding( "shift-jis" ) ) ;
        while( 0 <= sr.Peek() ) this.Read_StwCsvFile( sr.ReadLine() ) ;
        sr.Close() ;
        for( int i = 0 ; i < 4 ; i++ ) this.Edit_Init_ScanCmb( i ) ;
        this.ManuSeq_Main2AllTable() ;
        s_AutoSelAddr = -1 ;
        this.Buckup_AutoSeqOne( AutoSeqTbl_dgv.CurrentCell.RowIndex ) ;
        Edit_SelectDataWorkSet( Edit_SelectDataNo() ) ;
        Edit_EnableTextBox() ;
      }
      catch {
        if( sr != null ) sr.Close() ;
        MessageBox.Show( "Error reading file.", "",
                          MessageBoxButtons.OK, MessageBoxIcon.Error ) ;
      }
      // Mode and scanner colours are refreshed whether or not the load succeeded.
      this.AllTableModeColorSet() ;
      for( int i = 0 ; i < 4 ; i++ ) this.AllTableScannerColorSet( i ) ;
    }
    //------------
  }


}
