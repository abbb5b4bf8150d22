/*
 * Moves test settings between the form's grids and the tester over a serial port, as text commands
 * and queries. Manual-step rows of ManuSeqMainTbl_dgv are written by Set_StwManuData and read back
 * by Get_StwManuData. Auto-sequence rows of AutoSeqTbl_dgv go through Set_StwAutoData and
 * Get_StwAutoData, and scan patterns travel as two 32-bit hex words. All traffic passes through
 * Set_SerialData and the Query_* helpers over Get_SerialData, which return false or empty at once
 * while s_ComError is set. A failed reply parse sets s_ComError and disconnects, and it stays set
 * until Open_SerialPort clears it.
 */
using System;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;

namespace STW_SequenceProg
{
  public partial class MainForm : System.Windows.Forms.Form
  {
	#region St-Résutsリモート受信メソッド
	/// <summary>
	/// St-Résutsリモート受信メソッド
	/// </summary>
	/// <param name="addr">リモート先行番</param>
	private void Set_StwManuData(int addr)
	{
	  string mode=Get_GridViewStr("MANU_MODE",addr,ManuSeqMainTbl_dgv);
	  // Returns before sending anything when the mode's function code exceeds s_StwModelType, so a
	  // row whose mode the connected model cannot take leaves the tester untouched.
	  if( s_StwModelType<StwRatingTable.Get_FunctionCode(mode) ){
		return;
	  }
		
	  // データの反映
	  Set_StwManuMode();
	  Send_ManualStep(addr);
	  Set_SerialData("MANU:EDIT:MODE "+mode);
	  // An unrecognised mode returns here after EDIT:MODE was already sent, so the ramp, name and
	  // utility lines below are skipped for it.
	  switch( mode )
	  {
		case("ACW"):
		  Set_SerialData("MANU:ACW:VOLTage "					+ Get_GridViewStr("MANU_SETTING", addr, ManuSeqMainTbl_dgv));
		  Set_SerialData("MANU:ACW:CHISet "						+ Get_GridViewStr("MANU_HIGH"   , addr, ManuSeqMainTbl_dgv));
		  Set_SerialData("MANU:ACW:CLOSet "						+ Get_GridViewStr("MANU_LOW"    , addr, ManuSeqMainTbl_dgv));
		  Set_SerialData("MANU:ACW:CHISet "						+ Get_GridViewStr("MANU_HIGH"   , addr, ManuSeqMainTbl_dgv));
		  Set_SerialData("MANU:ACW:TTIMe "						+ Get_GridViewStr("MANU_TIME"   , addr, ManuSeqMainTbl_dgv));
		  Set_SerialData("MANU:ACW:FREQuency "					+ Get_GridViewStr("MANU_FREQ"   , addr, ManuSeqMainTbl_dgv));
		  Set_SerialData("MANU:ACW:REF "						+ Get_GridViewStr("MANU_REF"    , addr, ManuSeqMainTbl_dgv));
		  Set_SerialData("MANU:ACW:ARCCurrent "					+ Get_GridViewStr("MANU_ARC"    , addr, ManuSeqMainTbl_dgv));
		  break;
		case("DCW"):
		  Set_SerialData("MANU:DCW:VOLTage "					+ Get_GridViewStr("MANU_SETTING", addr, ManuSeqMainTbl_dgv));
		  Set_SerialData("MANU:DCW:CHISet "						+ Get_GridViewStr("MANU_HIGH"   , addr, ManuSeqMainTbl_dgv));
		  Set_SerialData("MANU:DCW:CLOSet "						+ Get_GridViewStr("MANU_LOW"    , addr, ManuSeqMainTbl_dgv));
		  Set_SerialData("MANU:DCW:CHISet "						+ Get_GridViewStr("MANU_HIGH"   , addr, ManuSeqMainTbl_dgv));
		  Set_SerialData("MANU:DCW:TTIMe "						+ Get_GridViewStr("MANU_TIME"   , addr, ManuSeqMainTbl_dgv));
		  Set_SerialData("MANU:DCW:REF "						+ Get_GridViewStr("MANU_REF"    , addr, ManuSeqMainTbl_dgv));
		  Set_SerialData("MANU:DCW:ARCCurrent "					+ Get_GridViewStr("MANU_ARC"    , addr, ManuSeqMainTbl_dgv));
		  break;
		case("IR"):
		  // Scales the IR setting by 0.001 to two decimals, e.g. "500" is sent as "0.50", and
		  // unparsable text as "1.00". Get_StwManuData multiplies by 1000 on read, so 0.50 comes
		  // back as "500".
		  double set=0;
		  if( ! double.TryParse( Get_GridViewStr("MANU_SETTING", addr, ManuSeqMainTbl_dgv), out set ) ){
			set=1000;
		  };
		  Set_SerialData("MANU:IR:VOLTage "						+ (set*0.001).ToString("F2"));
		  Set_SerialData("MANU:IR:RHISet "						+ ConvIR_SelextData("MANU_HIGH"   , addr));
		  Set_SerialData("MANU:IR:RLOSet "						+ ConvIR_SelextData("MANU_LOW"    , addr));
		  Set_SerialData("MANU:IR:RHISet "						+ ConvIR_SelextData("MANU_HIGH"   , addr));
		  Set_SerialData("MANU:IR:TTIMe "						+ Get_GridViewStr("MANU_TIME"   , addr, ManuSeqMainTbl_dgv));
		  Set_SerialData("MANU:IR:REF "							+ ConvIR_SelextData("MANU_REF"    , addr));
		  break;
		case("GB"):
		  Set_SerialData("MANU:GB:CURRent "						+ Get_GridViewStr("MANU_SETTING", addr, ManuSeqMainTbl_dgv));
		  Set_SerialData("MANU:GB:RHISet "						+ Get_GridViewStr("MANU_HIGH"   , addr, ManuSeqMainTbl_dgv));
		  Set_SerialData("MANU:GB:RLOSet "						+ Get_GridViewStr("MANU_LOW"    , addr, ManuSeqMainTbl_dgv));
		  Set_SerialData("MANU:GB:RHISet "						+ Get_GridViewStr("MANU_HIGH"   , addr, ManuSeqMainTbl_dgv));
		  Set_SerialData("MANU:GB:TTIMe "						+ Get_GridViewStr("MANU_TIME"   , addr, ManuSeqMainTbl_dgv));
		  Set_SerialData("MANU:GB:FREQuency "					+ Get_GridViewStr("MANU_FREQ"   , addr, ManuSeqMainTbl_dgv));
		  Set_SerialData("MANU:GB:REF "							+ Get_GridViewStr("MANU_REF"    , addr, ManuSeqMainTbl_dgv));
		  break;
		default:
		  return;
	  }
	  // Ramp time, name and the pass, fail and hold utilities are sent for every recognised mode,
	  // after the mode-specific block.
	  Set_SerialData("MANU:RTIMe "							+ Get_GridViewStr("MANU_RAMP"   , addr, ManuSeqMainTbl_dgv));
	  Set_SerialData("MANU:NAME "							+ Get_GridViewStr("MANU_NAME"   , addr, ManuSeqMainTbl_dgv));
	  if( mode=="ACW" || mode=="DCW" )
	  {
		string seara=Get_GridViewStr("MANU_U_ARC" , addr, ManuSeqMainTbl_dgv);
		// "Off" is sent as is and any other value gets an "ON_" prefix, e.g. "Stop" becomes
		// "ON_Stop". Get_StwUtilityCommandQuery maps the reply "ARC ON_STOP" back to "Stop".
		if( seara!="Off" ){ seara="ON_"+seara; }
		Set_SerialData("MANU:UTILity:ARCMode "					+ seara );
		Set_SerialData("MANU:UTILity:GROUNDMODE "				+ Get_GridViewStr("MANU_U_GRD"  , addr, ManuSeqMainTbl_dgv));
	  }
	  Set_SerialData("MANU:UTILity:PASShold "					+ Get_GridViewStr("MANU_U_PASS" , addr, ManuSeqMainTbl_dgv));
	  Set_SerialData("MANU:UTILity:FAILmode "					+ Get_GridViewStr("MANU_U_FAIL" , addr, ManuSeqMainTbl_dgv));
	  Set_SerialData("MANU:UTILity:MAXHold "					+ Get_GridViewStr("MANU_U_HOLD" , addr, ManuSeqMainTbl_dgv));
	  
	  // スキャンの反映
	  if( Edit_ScanAllx01_bt.Enabled || Edit_ScanAllx02_bt.Enabled ||  Edit_ScanAllx03_bt.Enabled ||  Edit_ScanAllx04_bt.Enabled )
	  {
		Set_StwScanData(addr);
	  }
	}

	/// <summary>
	/// 絶縁抵抗値をSTW1008/9800の単位に変換
	/// </summary>
	/// <param name="str"></param>
	/// <returns></returns>
	private string ConvIR_SelextData(string str, int addr)
	{
	  string say=Get_GridViewStr(str, addr, ManuSeqMainTbl_dgv);
	  // Returns the grid text unchanged unless s_StwModelUnit is 9 and the text is not "NULL".
	  if( s_StwModelUnit!=9 || say=="NULL" ){ return say; }
	  // kΩ単位のSTWへ出力するときは変換する
	  double set=0;
	  if( ! double.TryParse( say, out set ) ){
		set=1000;
	  };
	  // Scales by 0.001 to three decimals, e.g. "2500" gives "2.500". Unparsable text falls back
	  // to 1000 and gives "1.000".
	  return (set*0.001).ToString("F3");
	}
	#endregion

	#region St-Résutsリモート送信メソッド
	/// <summary>
	/// St-Résutsリモート送信メソッド(ManuSeqMainTblに反映)
	/// </summary>
	/// <param name="rn"></param>
	/// <returns></returns>
	private bool Get_StwManuData(int addr)
	{
	  string say="";
	  Set_StwManuMode();
	  Send_ManualStep(addr);
	  // The row is cleared first, so a failed query below leaves it empty rather than holding
	  // stale values.
	  Clear_SelectManuSeqMainTbl(addr);

	  // テスト条件を吸い出す
	  say=Query_SerialData("MANU"+(addr+1).ToString()+":EDIT:SHOW?");
	  if( say.Length==0 ){ return false; }
	  string[] ssay =say.Split(',');
	  if( ssay.Length  < 6 ){ return false; }

	  say =ssay[0].Trim(); ManuSeqMainTbl_dgv["MANU_MODE"    , addr].Value = say;
	  // Mode 0 keeps the text up to its last digit. Mode 1 first drops the first two characters,
	  // then does the same.
	  ManuSeqMainTbl_dgv["MANU_SETTING", addr].Value = Conv_StwQueryData(0,ssay[1]);
	  ManuSeqMainTbl_dgv["MANU_HIGH"   , addr].Value = Conv_StwQueryData(1,ssay[2]);
	  ManuSeqMainTbl_dgv["MANU_LOW"    , addr].Value = Conv_StwQueryData(1,ssay[3]);
	  ManuSeqMainTbl_dgv["MANU_RAMP"   , addr].Value = Conv_StwQueryData(1,ssay[4]);
	  ManuSeqMainTbl_dgv["MANU_TIME"   , addr].Value = Conv_StwQueryData(1,ssay[5]);
	  switch( say )
	  {
	  case("ACW"):
		ManuSeqMainTbl_dgv["MANU_FREQ" , addr].Value = Get_StwCommandQuery(3,"MANU:ACW:FREQuency?");
		ManuSeqMainTbl_dgv["MANU_REF"  , addr].Value = Get_StwCommandQuery(3,"MANU:ACW:REF?");
		ManuSeqMainTbl_dgv["MANU_ARC"  , addr].Value = Get_StwCommandQuery(3,"MANU:ACW:ARCCurrent?");
		ManuSeqMainTbl_dgv["MANU_SUNIT", addr].Value = "[kV]";
		ManuSeqMainTbl_dgv["MANU_RUNIT", addr].Value = "[mA]";
		break;
	  case("DCW"):
		ManuSeqMainTbl_dgv["MANU_REF"  , addr].Value = Get_StwCommandQuery(3,"MANU:DCW:REF?");
		ManuSeqMainTbl_dgv["MANU_ARC"  , addr].Value = Get_StwCommandQuery(3,"MANU:DCW:ARCCurrent?");
		ManuSeqMainTbl_dgv["MANU_SUNIT", addr].Value = "[kV]";
		ManuSeqMainTbl_dgv["MANU_RUNIT", addr].Value = "[mA]";
		break;
	  case("IR"):
		// The IR setting arrives scaled down by 1000 and is restored here, e.g. "0.50" becomes
		// "500". This is the inverse of the send side.
		ManuSeqMainTbl_dgv["MANU_SETTING", addr].Value= (double.Parse(ManuSeqMainTbl_dgv["MANU_SETTING", addr].Value.ToString()) * 1000).ToString("F0");
		// High and low are re-read with mode 2, which turns an M or G suffix into a number, e.g.
		// "2G" becomes "2000".
		ManuSeqMainTbl_dgv["MANU_HIGH"   , addr].Value= Conv_StwQueryData(2,ssay[2]);
		ManuSeqMainTbl_dgv["MANU_LOW"    , addr].Value= Conv_StwQueryData(2,ssay[3]);
		ManuSeqMainTbl_dgv["MANU_REF"    , addr].Value= Get_StwCommandQuery(5,"MANU:IR:REF?");
		ManuSeqMainTbl_dgv["MANU_SUNIT"  , addr].Value = "[V]";
		ManuSeqMainTbl_dgv["MANU_RUNIT"  , addr].Value = "[MΩ]";
		break;
	  case("GB"):
		ManuSeqMainTbl_dgv["MANU_FREQ"   , addr].Value = Get_StwCommandQuery(3,"MANU:GB:FREQuency?");
		ManuSeqMainTbl_dgv["MANU_REF"    , addr].Value = Get_StwCommandQuery(3,"MANU:GB:REF?");
		ManuSeqMainTbl_dgv["MANU_SUNIT", addr].Value = "[A]";
		ManuSeqMainTbl_dgv["MANU_RUNIT", addr].Value = "[mΩ]";
		break;
	  default:
		// An unknown mode returns false, but only after the six base cells above were already
		// written.
		return false;
	  }
	  
	  // パフォーマンス項目を吸い出す
	  if( say=="ACW" || say=="DCW" )
	  {
		// Arc and ground modes apply only to ACW and DCW. Other modes null those cells so values
		// from an earlier mode do not remain.
		ManuSeqMainTbl_dgv["MANU_U_ARC", addr].Value = Get_StwUtilityCommandQuery("MANU:UTILity:ARCMode?");
		ManuSeqMainTbl_dgv["MANU_U_GRD", addr].Value = Get_StwUtilityCommandQuery("MANU:UTILity:GROUNDmode?");
	  }else{
		ManuSeqMainTbl_dgv["MANU_U_ARC", addr].Value = null;
		ManuSeqMainTbl_dgv["MANU_U_GRD", addr].Value = null;
	  }
	  ManuSeqMainTbl_dgv["MANU_U_PASS", addr].Value= Get_StwUtilityCommandQuery("MANU:UTILity:PASShold?");
	  ManuSeqMainTbl_dgv["MANU_U_FAIL", addr].Value= Get_StwUtilityCommandQuery("MANU:UTILity:FAILmode?");
	  ManuSeqMainTbl_dgv["MANU_U_HOLD", addr].Value= Get_StwUtilityCommandQuery("MANU:UTILity:MAXHold?");
	  ManuSeqMainTbl_dgv["MANU_NAME"   , addr].Value = Query_SerialData("MANU:NAME?").Trim();

	  // スキャン項目を吸い出す
	  if( Edit_ScanAllx01_bt.Enabled || Edit_ScanAllx02_bt.Enabled ||  Edit_ScanAllx03_bt.Enabled ||  Edit_ScanAllx04_bt.Enabled )
	  {
		// Scan patterns are read back under the same button test the send side uses.
		Get_StwScanData(addr);
	  }
	  return true;
	}
  
	/// <summary>
	/// ユーティリティ情報の抽出(SW系はStringに戻す)
	/// </summary>
	/// <param name="com">コマンド</param>
	/// <returns></returns>
	private string Get_StwUtilityCommandQuery(string com)
	{
	  // Mode 0 leaves word replies unchanged, since they contain no digit. The switch then maps
	  // the tester's spellings to the grid's, e.g. "CONTINUE" becomes "Cont". Anything unmatched
	  // passes through.
	  string say=Conv_StwQueryData(0,Query_SerialData(com)).Trim();
	  switch(say)
	  {
		case("ON"):			{	return "On";	}
		case("OFF"):			{	return "Off";	}
		case("ARC ON_CONT"):	{	return "Cont";	}
		case("ARC ON_STOP"):	{	return "Stop";	}
		case("ARC OFF"):		{	return "Off";	}
		case("CONTINUE"):		{	return "Cont";	}
		case("HOLD"):			{	return "Hold";	}
		case("STOP"):			{	return "Stop";	}
		default:				{	return say;		}
	  }
	}

	/// <summary>
	/// 数値情報の抽出(単位が[V][A][Ω]取り除く)
	/// </summary>
	/// <param name="com">コマンド</param>
	/// <returns></returns>
	private string Get_StwCommandQuery(int mode,string com)
	{
	  // Sends the query and converts the reply with the given mode. An empty reply stays empty.
	  return Conv_StwQueryData(mode,Query_SerialData(com));
	}

	/// <summary>
	/// 抽出文字列の変換(単位変換[V][A][Ω]取り除く)
	/// </summary>
	/// <param name="mode">0:V系 1:A系 2:Ω系 3:V直接抜き出し</param>
	/// <param name="wstr"></param>
	/// <returns></returns>
	private string Conv_StwQueryData(int mode,string wstr)
	{
	  int n;
	  // 文字削除
	  string say=wstr.Trim();
	  // An empty or all-blank reply is returned as the empty string.
	  if( say.Length<1 ){ return say; }
	  if( mode==1 || mode==2 )
	  {
		// Modes 1 and 2 drop a two-character lead before the number.
		say=say.Substring(2).Trim();
	  }
	  // Skips leading '0' characters but backs up one place when the next char is not a digit or
	  // there is none, so "0.500" keeps "0.500" rather than ".500" and "000" gives "0".
	  for( n=0 ; n<say.Length && say.Substring(n,1)=="0" ; n++) ;
	  // Leading zeros are skipped, but the loop backs up one place when the next character is not
	  // a digit. So "0.500" is kept and "000" gives "0".
	  if( n==say.Length || ! char.IsNumber(say,n) ){ n--;}
	  if( n<0 ){ n=0;}
	  say=say.Substring(n);
	  // Scans from the end and cuts after the last digit, e.g. "0.500kV" gives "0.500". In modes 2
	  // and 5, an M met first returns the number as is, and a G returns it times 1000.
	  for( n=say.Length-1 ; 0<=n ; n--)
	  {
		if( char.IsNumber(say,n) ){
		  return say.Substring(0,n+1);
		}
		if( mode==2 || mode==5 ){
		  if( say.Substring(n,1)=="M" ){
			// Ret_DoubleParse disconnects and sets s_ComError if the text before the suffix is not
			// a number.
			double val = Ret_DoubleParse( say.Substring(0,n) );
			return val.ToString();
		  }else if( say.Substring(n,1)=="G" ){
			return (Ret_DoubleParse( say.Substring(0,n) )*1000).ToString();
		  }
		}
	  }
	  // Text with no digit and no handled suffix is returned trimmed.
	  return say;
	}

	/// <summary>
	/// St-Résutsにスキャン項目のみ送信
	/// </summary>
	/// <param name="addr"></param>
	private void Set_StwScanData(int addr)
	{
	  // DataGridViewからビットパターンを取り出す
	  ulong hi=0, lo=0;
	  // Each call shifts both words left by eight bits, so S01 ends in bits 31 to 24 and S04 in
	  // bits 7 to 0. Get_StwScanData reads them back in that order.
	  StwScanBit_TblRead("MANU_S01",addr,ref hi, ref lo);
	  StwScanBit_TblRead("MANU_S02",addr,ref hi, ref lo);
	  StwScanBit_TblRead("MANU_S03",addr,ref hi, ref lo);
	  StwScanBit_TblRead("MANU_S04",addr,ref hi, ref lo);
	  // The block number is 1-based and three digits wide, e.g. addr 0 gives "GSB001". Each word
	  // is sent as eight hex digits after "S".
	  string say = "GSB"+(addr+1).ToString("D3");
	  Set_SerialData( say+":HI S"+ hi.ToString("X8"));
	  Set_SerialData( say+":LOW S"+ lo.ToString("X8"));
	}

	/// <summary>
	/// DataGridViewからスキャンメモリのビットパターンを切り取る
	/// </summary>
	/// <param name="scn">スキャンポートの名前</param>
	/// <param name="addr">アドレス</param>
	/// <param name="high">送信用データ</ハイチャンネル>
	/// <param name="low">送信用データ</ローチャンネル>
	private void StwScanBit_TblRead(string scn,int addr,ref ulong high,ref ulong low)
	{
	  string say =  Get_GridViewStr(scn, addr, ManuSeqMainTbl_dgv);
	  // Text shorter than eight characters still shifts eight zero bits, so the ports after it
	  // stay in their byte positions.
	  if( say.Length<8 ){
		high=high<<8;
		low =low<<8;
		return;
	  }
	  // Each of the eight characters sets one bit, first character highest. "L" sets the low bit,
	  // "x" sets neither, and anything else sets the high bit. For example, "HLxxxxxx" adds 0x80
	  // to high and 0x40 to low.
	  for( int n=0 ; n<8 ; n++ ){
		high=high<<1;
		low =low<<1;
		string s = say.Substring(n,1);
		if( s=="L" ){
		  low			=low + 1;
		}else if( s!="x" ){
		  high			=high + 1;
		}
	  }
	}
	
	/// <summary>
	/// St-Résutsからスキャン項目のみ受信
	/// </summary>
	/// <param name="addr">アドレス</param>
	private void Get_StwScanData(int addr)
	{
	  // データ受信
	  string say			= "GSB"+(addr+1).ToString();
	  string ssay		= "";
	  // Ret_UlongHexParse reads the hex digits after the last "S" in each reply.
	  ulong hi			= Ret_UlongHexParse( Query_SerialData(say+":HI?") );
	  ulong lo			= Ret_UlongHexParse( Query_SerialData(say+":LOW?") );
	  // The mask walks bits 31 down to 0, eight per port, matching the order StwScanBit_TblRead
	  // packs them.
	  ulong n			= 0x80000000;
	  int	m,o;
	  for( m=0 ; m<4 ; m++ ){
		ssay="";
		for( o=0 ; o<8 ; o++ ){
		  // A set low bit wins over the high bit. A high bit is shown as the first item of that
		  // position's combo box.
		  if( (lo&n)!=0x00 ){
			ssay+="L";
		  }else if( (hi&n)!=0x00 ){
			ssay+=s_Edit_Scan_cmb[m,o].Items[0].ToString();
		  }else{
			ssay+="x";
		  }
		  n>>=1;
		}
		//DataGridViewに反映
		if( m==0&&Edit_ScanAllx01_bt.Enabled ){ ManuSeqMainTbl_dgv["MANU_S01", addr].Value=ssay; }
		if( m==1&&Edit_ScanAllx02_bt.Enabled ){ ManuSeqMainTbl_dgv["MANU_S02", addr].Value=ssay; }
		if( m==2&&Edit_ScanAllx03_bt.Enabled ){ ManuSeqMainTbl_dgv["MANU_S03", addr].Value=ssay; }
		if( m==3&&Edit_ScanAllx04_bt.Enabled ){ ManuSeqMainTbl_dgv["MANU_S04", addr].Value=ssay; }
	  }
	}

	/// <summary>
	/// St-Résutsをオートモードへ切り替え
	/// </summary>
	private void Set_StwAutoMode()
	{
	  Set_SerialData("MAIN:FUNCtion AUTO");
	}

	/// <summary>
	/// オート編集のStep切り替え
	/// </summary>
	private void Set_StwAutoStepNo(int no)
	{
	  Set_SerialData("AUTO:STEP "+no.ToString());
	}
	/// <summary>
	/// St-Résutsリモート受信メソッド(AutoSeqTblを反映)
	/// </summary>
	/// <param name="addr">アドレス(0起算)</param>
	private void Set_StwAutoData(int addr)
	{
	  // データ表示Labelの更新
	  Auto_AccessNo_lbl.Text=(addr+1).ToString();
	  // Step選択
	  int n=int.Parse(AutoSeqTbl_dgv[0,addr].Value.ToString());
	  // Column 0 holds the auto step number that the edit commands act on.
	  Set_StwAutoStepNo(n);
	  // ページ内容印削除
	  for( n=s_StepMax ; 0<n ; n-- ){
		Set_SerialData("AUTO:PAGE:DEL "+n.ToString());
	  }
	  System.Threading.Thread.Sleep(50);
	  Set_SerialData("*cls");

	  // Columns 2 onward hold one page command each. Empty cells are skipped, so the pages are
	  // added in column order without gaps.
	  for( n=0 ; n<s_StepMax ; n++ )
	  {
		string say = Get_GridViewStr(n+2, addr, AutoSeqTbl_dgv);
		if( 0<say.Length ){
		  Set_SerialData("AUTO:EDIT:ADD "+say);
		}
	  }
	  Set_SerialData("AUTO:NAME "+Get_GridViewStr(1, addr, AutoSeqTbl_dgv));
	}
  
	/// <summary>
	/// St-Résutsリモート送信メソッド(AutoSeqTblに反映)
	/// </summary>
	/// <param name="addr">アドレス(0起算)</param>
	private bool Get_StwAutoData(int addr)
	{
	  // Step番号
	  int n=int.Parse(AutoSeqTbl_dgv[0,addr].Value.ToString());
	  Set_StwAutoStepNo(n);
	  
	  // ページ関連情報受信
	  string ssay = Query_SerialData("AUTO"+n.ToString()+":PAGE:SHOW?");
	  if( ssay.Length==0 ) {
		// 受信文字列が長いと受信時間が掛かるので,重複受信
		System.Threading.Thread.Sleep( 100 );
		ssay = Query_ContSerialData() ;
		if( ssay.Length==0 ) {
		  return false;
		}
	  }
	  // Three continuation reads are appended unconditionally. Each returns "" after its 20 tries
	  // when nothing more arrives.
	  ssay	+= Query_ContSerialData() ;
	  ssay	+= Query_ContSerialData() ;
	  ssay	+= Query_ContSerialData() ;

	  // DータテーブルにPage情報を格納
	  string[] sayy = ssay.Split(',');
	  for( n=0 ; n<s_StepMax ; n++ )
	  {
		if( n<sayy.Length ){
		  // A field with a colon after its first character is stored from its fourth character on.
		  // Other fields, and columns past the end of the reply, are cleared to null.
		  int m	= sayy[n].IndexOf(':');
		  if( 0<m ){
			// Pageがあるので格納
			AutoSeqTbl_dgv[n+2, addr].Value= sayy[n].Substring(3).Trim();
		  }else{
			// Pageがないのでクリア
			AutoSeqTbl_dgv[n+2, addr].Value= null;
		  }
		}else{
		  // Page情報内データなし、以降Pageはなしなのでクリア
		  AutoSeqTbl_dgv[n+2, addr].Value= null;
		}
	  }
	  // Column 1 holds the auto sequence name.
	  AutoSeqTbl_dgv[1, addr].Value= Query_SerialData("AUTO:NAME?").Trim();
	  return true;
	}
	#endregion

	#region シリアル通信メソッド
	/// <summary>
	/// シリアルポートの設定/確認しポートを開ける
	/// </summary>
	private bool Open_SerialPort()
	{
	  // Clears the error latch so Set_SerialData and Get_SerialData work again after an earlier
	  // failed parse.
	  s_ComError	= false;
	  // ポート確認
	  if(ComPort_Close_bt.Enabled ){
		// 既にポートが開いている
		return false;
	  }
	  try{
		int sno = ComPort_lst.SelectedIndex;
		if( sno<0 ){ return false; }
		// ポート設定
		serialPort1.PortName	= ComPort_lst.Items[sno].ToString();
		serialPort1.BaudRate	= SelectBaudRate();
		serialPort1.Parity		= Parity.None;
		serialPort1.DataBits	= 8;
		serialPort1.StopBits	= StopBits.One;
		// Each ReadLine waits at most 500 ms. The Query_* helpers repeat that wait up to 20 times.
		serialPort1.ReadTimeout	= 500;
		serialPort1.Open();
		// 受信ポートデータクリア
		Set_SerialData("*CLS");
		// 接続確認
		string sayy = Query_SerialOneTimea("*IDN?").Trim();
		// Only a reply starting with one of the two prefixes is accepted. Its first three fields
		// fill name, serial and version, and the model box takes four characters from index 4 of
		// the name.
		if( sayy.IndexOf("STW-9")==0 || sayy.IndexOf("GPT-9")==0 ){
		  // GPT/STWシリーズの応答あり
		  string[] saya = sayy.Split(',');
		  Search_StwName_lbl.Text		= saya[0].Trim();
		  Search_StwSerial_lbl.Text	= saya[1].Trim();
		  Search_StwVer_lbl.Text		= saya[2].Trim();
		  StwModelName_cmb.Text		= Search_StwName_lbl.Text.Substring(4,4);
		  // スキャナの存在チェック
		  Set_SearchScannner();
		  // マニュアルプログラムのシーケンス確認
		  Edit_CheckManuSeqMainTbl();
		  ComPort_OpenMode(true);
		  return true;
		}else{
		  // STW-980x ではない
		  serialPort1.Close();
		  // Any other reply closes the port again before the message is shown.
		  MessageBox.Show(serialPort1.PortName+"からは STWの応答がありません。\r\n接続ポートおよびボーレートの設定を再確認して下さい。" , ""
			,MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1 );
		  return false;
		}
	  }catch{
		// A reply that fails after Open leaves no Close button, so the port is closed here.
		serialPort1.Close();
		MessageBox.Show(serialPort1.PortName+" の接続に失敗しました。" , ""
		  ,MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1 );
		return false;
	  }
	}

	/// <summary>
	/// ボーレート選択
	/// </summary>
	private int SelectBaudRate()
	{
	  if( Rs232cConnect_rd.Checked ){
		// With the RS-232C option checked, the rate comes from the selected list item. Otherwise
		// it is fixed at 115200.
		return int.Parse( RateConnect_lst.Items[RateConnect_lst.SelectedIndex].ToString() );
	  }else{
		return 115200;
	  }
	}

	/// <summary>
	/// シリアルポートを閉じる
	/// </summary>
	private void Close_SerialPort(bool mode)
	{
	  if( ComPort_Close_bt.Enabled ){
		// 切断しようとするとき
		try{
		  // Sends "*RMTOFF" before closing. Errors from either step are swallowed so the form can
		  // still reset.
		  Set_SerialData("*RMTOFF");
		  serialPort1.Close();
		} catch {}
	  }
	  // The mode flag decides whether the open/closed controls are switched back.
	  if( mode ){ ComPort_OpenMode( false ); }
	}

	/// <summary>
	/// シリアルポートへデータ送信
	/// </summary>
	/// <param name="str">データ</param>
	private bool Set_SerialData(string str)
	{
	  // Returns false without writing while s_ComError is set. A write exception also returns
	  // false.
	  if( s_ComError ){ return false; }
	  try{
		serialPort1.WriteLine( str );
		// Each command is followed by a 50 ms pause below 50000 baud and 25 ms otherwise.
		System.Threading.Thread.Sleep( (serialPort1.BaudRate<50000)? 50: 25);
		return true;
	  } catch {
		return false;
	  }
	}

	/// <summary>
	/// 数回の再試行+シリアルポートのデータ受信
	/// </summary>
	/// <returns></returns>
	private string Query_SerialData(string com)
	{
	  if( Set_SerialData(com) )
	  {
		string ssay	= "" ;
		// 領域を確保するので変数を使いまわす
		for( int n=0 ; n<20; n++ ){
		  if( Get_SerialData( ref ssay ) ){
			// The reply is cut at its first carriage return.
			int a = ssay.IndexOf("\r");
			if( a<0  ){
			  return ssay;
			}else{
			  return ssay.Substring( 0,a );
			}
		  }
		  System.Threading.Thread.Sleep( (serialPort1.BaudRate<50000)? 30: 20);
		  if( s_ComError ){ return "";}
		}
	  }
	  return "";
	}

	/// <summary>
	/// シリアルポートのデータ受信
	/// </summary>
	/// <returns></returns>
	private string Query_ContSerialData()
	{
	  string ssay	= "" ;
	  for( int n=0 ; n<20; n++ ){
		// Sends no command and waits before each read. It is used to collect the rest of a long
		// reply.
		System.Threading.Thread.Sleep( (serialPort1.BaudRate<50000)? 30: 20);
		if( Get_SerialData( ref ssay ) ){
		  int a = ssay.IndexOf("\r");
		  if( a<0  ){
			return ssay;
		  }else{
			return ssay.Substring( 0,a );
		  }
		}
		if( s_ComError ){ return "";}
	  }
	  return "";
	}
	
	/// <summary>
	/// シリアルポートのデータ受信
	/// </summary>
	/// <returns></returns>
	private string Query_SerialOneTimea(string com)
	{
	  if( Set_SerialData(com) )
	  {
		string ssay	= "" ;
		// 一回のみでベアストリームを受ける
		if( Get_SerialData( ref ssay ) ){
		  int a = ssay.IndexOf("\r");
		  if( a<0  ){
			return ssay;
		  }else{
			return ssay.Substring( 0,a );
		  }
		}
	  }
	  return "";
	}

	/// <summary>
	/// シリアルポートのデータ受信(例外処理内包)
	/// </summary>
	/// <param name="rec">受信データ格納用</param>
	/// <returns></returns>
	private bool Get_SerialData(ref string rec)
	{
	  // Returns false without reading while s_ComError is set. A read timeout or other exception
	  // also gives false.
	  if( s_ComError ){ return false; }
	  try {
		rec	=serialPort1.ReadLine();
		return true;
	  } catch {
		return false;
	  }
	}

	/// <summary>
	/// Double変数に変換
	/// </summary>
	/// <param name="str">変換させる文字列</param>
	/// <returns>返却値</returns>
	private double Ret_DoubleParse(string str)
	{
	  double ret = 0;
	  // On failure it closes the port, resets the controls, shows the text and sets s_ComError. It
	  // returns 0, and every later send or read then fails fast.
	  if( double.TryParse( str, out ret ) ) {
		return ret;
	  }else{
		Close_SerialPort( true );
		MessageBox.Show("以下の文字列変換に失敗し切断します。\r\n"+str , "受信エラー"
		  ,MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1 );
		s_ComError= true;
		return 0;
	  }
	}
	/// <summary>
	/// ulong変数に変換(16進数変換)
	/// </summary>
	/// <param name="str">変換させる文字列</param>
	/// <returns>返却値</returns>
	private ulong Ret_UlongHexParse(string str)
	{
	  ulong	ret = 0;
	  // Parses the text after the last "S", or the whole text when there is none, e.g. "S0000FF00"
	  // gives 0xFF00. On failure it handles the error as Ret_DoubleParse does.
	  int	a	= str.LastIndexOf("S")+1;
	  try {
		ret = System.UInt64.Parse( str.Substring(a), System.Globalization.NumberStyles.AllowHexSpecifier );
		return ret;
	  }catch{
		Close_SerialPort( true );
		MessageBox.Show("以下の文字列変換に失敗し切断します。\r\n"+str , "受信エラー"
		  ,MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1 );
		s_ComError= true;
		return 0;
	  }
	}
	#endregion

	#region 表示メソッド
	/// <summary>
	/// シリアルポートの連携表示
	/// </summary>
	private void SetStwAccessLabel(int mode)
	{
	  // 1 shows Read and 2 shows Write. Any other value clears the label. DoEvents repaints the
	  // label before the blocking serial work that follows.
	  switch( mode )
	  {
		case(1):
		  ManuAuto_Access_lbl.Text		="Read";
		  ManuAuto_Access_lbl.ForeColor	=Color.Green;
		  ManuAuto_Access_lbl.BackColor	=Color.FromArgb(192,255,192);
		  Application.DoEvents();
		  break;
		case(2):
		  ManuAuto_Access_lbl.Text		="Write";
		  ManuAuto_Access_lbl.ForeColor	=Color.Red;
		  ManuAuto_Access_lbl.BackColor	=Color.FromArgb(255,224,192);
		  Application.DoEvents();
		  break;
		default:
		  ManuAuto_Access_lbl.Text		="";
		  ManuAuto_Access_lbl.ForeColor	=Color.Black;
		  ManuAuto_Access_lbl.BackColor	
			= ( Manu_STW_Num_lbl.Enabled || Auto_STW_Num_lbl.Enabled )? DebugView_chk.BackColor: EndApplication_bt.BackColor;
		  break;
	  }
	}

	/// <summary>
	/// DataGridView選択列を取得(この中でrow の値を操作する)
	/// </summary>
	private int SelectDataGridViewRowCul(DataGridView dgv, ref int row)
	{
	  // Returns -1 and leaves row untouched when the grid is empty or has no current cell.
	  if( dgv.RowCount==0 || dgv.CurrentCell==null ){ return -1; }
	  row	= dgv.CurrentCell.RowIndex;
	  return dgv.CurrentCell.ColumnIndex;
	}
	/// <summary>
	/// DataGridView選択行を取得
	/// </summary>
	private int SelectDataGridViewRow(DataGridView dgv)
	{
	  if( dgv.RowCount==0 ){ return -1; }
	  if( dgv.CurrentCell!=null ){ return dgv.CurrentCell.RowIndex; }
	  return -1;
	}
	/// <summary>
	/// 表示文字列取得
	/// </summary>
	private string Get_GridViewStr(int cn, int rn, DataGridView dgv)
	{
	  // A null cell reads as "", so callers can test Length without a null check.
	  if( dgv[cn,rn].Value==null ){
		return "";
	  }else{
		return dgv[cn,rn].Value.ToString();
	  }
	}
	/// <summary>
	/// 表示文字列取得
	/// </summary>
	private string Get_GridViewStr(string str, int rn, DataGridView dgv)
	{
	  if( dgv[str,rn].Value==null ){
		return "";
	  }else{
		return dgv[str,rn].Value.ToString();
	  }
	}
	#endregion
	
	#region 設定タブのイベント
	/// <summary>
	/// 送受信作業の表示CheckBox
	/// </summary>
	private void DebugView_chk_CheckedChanged(object sender, System.EventArgs e)
	{
	  // One checkbox shows or hides the raw grids and the debug controls together.
	  ManuSeqMainTbl_dgv.Visible	=DebugView_chk.Checked;
	  AutoSeqOne_lst.Visible		=DebugView_chk.Checked;
	  Auto_Name_lbl.Visible		=DebugView_chk.Checked;
	  DebugLink_grp.Visible		=DebugView_chk.Checked;
	  DebugFunc_grp.Visible		=DebugView_chk.Checked;
	  Manu_STW_R_lbl.Visible	=DebugView_chk.Checked;
	  Manu_STW_W_lbl.Visible	=DebugView_chk.Checked;
	  Auto_STW_R_lbl.Visible	=DebugView_chk.Checked;
	  Auto_STW_W_lbl.Visible	=DebugView_chk.Checked;
	}
	#endregion
	
	#region 動作確認用
	/// <summary>
	/// 端子選択START
	/// </summary>
	private void DebugSet_01_bt_Click(object sender, EventArgs e)
	{
	  // Toggles the form between a simulated connected state and idle without opening any port. It
	  // fills the labels and combo boxes with fixed sample values.
	  bool mod=(ComPort_Close_bt.Enabled)? false: true;
	  ComPort_lst.Items.Clear();
	  ComPort_lst.Items.Add("COM10");
	  ComPort_lst.SelectedIndex=0;
	  ComPort_OpenMode(mod);
	  StwLinkSetting_grp.Enabled	= mod;
	  DebugLink_grp.Enabled			= mod;
	  UnitSel_grp.Enabled			= (mod)?false:true;
	  Search_StwName_lbl.Text		= (mod)? "9803" :"";
	  Search_StwSerial_lbl.Text		= (mod)? "XX123456" :"";
	  Search_StwVer_lbl.Text		= (mod)? "V3.03" :"";
	  Search_ScanNo1_lbl.Text		= (mod)? "S01" :"";
	  Search_ScanNo2_lbl.Text		= (mod)? "" :"";
	  StwModelName_cmb.Text			= (StwLinkSetting_grp.Enabled)? "9803":s_StwNoneName;
	  Set_ScanUnit1_cmb.SelectedIndex= (mod)? 1:0;
	  Set_ScanUnit2_cmb.SelectedIndex= (mod)? 2:0;
	  Manu_AccessNo_lbl.Text= (mod)? "":"";
	  Auto_AccessNo_lbl.Text= (mod)? "":"";
	  ReadWriteAcc_pgb.Visible = (mod)? true:false;
	  ReadWriteAcc_pgb.Maximum=100;
	  ReadWriteAcc_pgb.Value=75;
	}
	/// <summary>
	/// 端子選択END
	/// </summary>
	private void DebugSet_02_bt_Click(object sender, EventArgs e)
	{
	  // Forces the port controls into the connected layout without opening the port.
	  ComPort_lst.Items.Clear();
	  ComPort_lst.Items.Add("COM10");
	  ComPort_lst.SelectedIndex=0;
	  StwModelName_cmb.Text="9803";
	  UnitSel_grp.Enabled=false;
	  ComPortSearch_bt.Enabled=false;
	  ComPort_Open_bt.Enabled=false;
	  ComPort_lst.Enabled=false;
	  UsbConnect_rd.Enabled=false;
	  Rs232cConnect_rd.Enabled=false;
	  ComPort_Close_bt.Enabled=true;
	}
	#endregion
  }
}
