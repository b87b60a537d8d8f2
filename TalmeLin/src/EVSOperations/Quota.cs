/*
 * Fetches the current user's storage quota through a background operation and turns it into a
 * display string. GetQuota fills a GlobalOperation with the stored user credentials and
 * per-operation file names, then picks the "getquota" or the "getquotafrom" operation type. The
 * choice is throttled by a timestamp kept in an INI profile. It runs the operation on a
 * thread-pool task and reads its output file. XMLParsing pulls used and total sizes from that
 * output, letting profile values override them, and CalculateandDisplayQuota builds the localized
 * text and writes the QUOTALIMIT flag. WriteQuotaToINI stores the sizes, and QuatoFromFile
 * rebuilds the text from stored values when the output lacks the expected markers.
 */
using System;

namespace TalmeLin.EVSOperations
{
	public class Quota
	{
		/// <summary>
		/// Set to true by XMLParsing when a response has the expected markers, and read by
		/// CalculateandDisplayQuota. Nothing in this class sets it back to false, so it stays true
		/// for the rest of the instance's life.
		/// </summary>
		bool bQuotaSuccess = false;

		/// <summary>
		/// IBCOMMON is appended to the app or log path as a folder name. The other three are loaded
		/// from the resource dictionary in the constructor and passed unchanged to every profile
		/// read and write.
		/// </summary>
		string IBCOMMON = String.Empty;
		string IBWINIDRIVEINI = String.Empty;
		string IBWINSERVERINI = String.Empty;
		string ELMERAIDRIVE = String.Empty;

		/// <summary>
		/// Scratch holder for localized strings; each use assigns it before reading it.
		/// </summary>
		string strResourceValue = string.Empty;
		/// <summary>
		/// Built in the constructor from the current user's app and exe paths. GetQuota passes it
		/// to the helpers, and the catch blocks use it for logging.
		/// </summary>
		IDComponent.Utility.Util objUtil;

		public Quota()
		{
			IBCOMMON = "IBCOMMON";
			IBWINSERVERINI = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBWINSERVERINI");
			IBWINIDRIVEINI = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
			ELMERAIDRIVE = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
			objUtil = new IDComponent.Utility.Util(Utility.CurrentUserData.AppPath, Utility.CurrentUserData.ExePath);
		}

		/// <summary>
		/// Returns the quota text, or an empty string when the operation fails, its output is
		/// empty, or an exception is caught. When quotafromfile is true but the five-minute window
		/// rules it out, the flag is cleared, so XMLParsing parses the getquota format instead.
		/// </summary>
		public async System.Threading.Tasks.Task<string> GetQuota(bool quotafromfile)
		{
			string userquota = string.Empty;

			try
			{
				IDComponent.Utility.GlobalType.SearchMethods strucSearch = new IDComponent.Utility.GlobalType.SearchMethods();
				IDComponent.Utility.GlobalType.RenameDetail strucRename = new IDComponent.Utility.GlobalType.RenameDetail();

				Client.Utility.Parser objParse = new Client.Utility.Parser();

				Client.ClientEVSOperations.ExecuteThread m_threadExecute = new Client.ClientEVSOperations.ExecuteThread();

				Client.Utility.GlobalOperation m_GlobalOp = new Client.Utility.GlobalOperation();
				// The operation runs with the credentials and paths of the user currently held in
				// CurrentUserData.
				m_GlobalOp.sUsername = Utility.CurrentUserData.Username;
				m_GlobalOp.sPassword = Utility.CurrentUserData.Password;
				m_GlobalOp.sPvtKey = Utility.CurrentUserData.PrivateKey;
				m_GlobalOp.sAppPath = Utility.CurrentUserData.AppPath;
				m_GlobalOp.sEXEPath = Utility.CurrentUserData.ExePath;

				if (!quotafromfile)
				{
					m_GlobalOp.OpType = "getquota";
				}
				else
				{
					double tminutes = -1;
					tminutes = GetQutoafromTimeDifferent(m_GlobalOp.sUsername, objUtil, m_GlobalOp);
					// Example: with no stored timestamp, GetQutoafromTimeDifferent records now and
					// returns 0, so getquotafrom runs. A stored time 7 minutes old also runs
					// getquotafrom, while 3 minutes old falls back to getquota. A stored time in
					// the future gives negative minutes, which also falls back.
					if (tminutes >= 5 || tminutes == 0)
					{
						m_GlobalOp.OpType = "getquotafrom";
						Write_Trace("--quota-fromfile will be executed");
						// Stores the time as month/day/year/hour/minute/second. The date parts are
						// zero-padded and the time parts are not, and GetQutoafromTimeDifferent
						// splits this value on '/' to parse it back.
						objUtil.WriteUserProfile((m_GlobalOp.sAppPath + IBCOMMON + "\\"), IBWINIDRIVEINI, ELMERAIDRIVE, m_GlobalOp.sUsername + "_QuotaFrom", DateTime.Now.Month.ToString("00") + "/" + DateTime.Now.Day.ToString("00") + "/" + DateTime.Now.Year.ToString("0000") + "/" + DateTime.Now.Hour + "/" + DateTime.Now.Minute + "/" + DateTime.Now.Second);
					}
					else
					{
						quotafromfile = false;
						m_GlobalOp.OpType = "getquota";
						Write_Trace("--get-quota will be executed");
					}
				}

				string OutFileName = "";
				// Each working file name (args, terminate, output log, error log) comes out of
				// VerifyAndReassignFileName and is stored on the operation before it runs.
				objUtil.VerifyAndReassignFileName(m_GlobalOp.sAppPath, "Quota_Args", ".txt", out OutFileName);
				m_GlobalOp.sArgsFile = OutFileName;
				m_GlobalOp.nTotRetryCount = 4;
				m_GlobalOp.pWinProcess = System.Diagnostics.Process.GetCurrentProcess();

				OutFileName = "";
				objUtil.VerifyAndReassignFileName(m_GlobalOp.sAppPath, "GetQuota_term_" + IDComponent.Utility.Util.CurrentUser(m_GlobalOp.sAppPath), ".txt", out OutFileName);
				m_GlobalOp.sTerminateFile = OutFileName;
				// This path is relative; the output read later joins it onto sAppPath.
				m_GlobalOp.sLocalTemp = IDComponent.Utility.Util.CurrentUser(m_GlobalOp.sAppPath) + "\\IDTEMP";

				OutFileName = "";
				objUtil.VerifyAndReassignFileName(m_GlobalOp.sAppPath, "OutputFile_GetQuota", ".txt", out OutFileName);
				m_GlobalOp.sOutputLog = OutFileName;

				OutFileName = "";
				objUtil.VerifyAndReassignFileName(m_GlobalOp.sAppPath, "ErrorFile_GetQuota", ".txt", out OutFileName);
				m_GlobalOp.sErrorLog = OutFileName;

				// The operation runs on a thread-pool thread and is awaited, so the calling
				// context is not blocked while it executes.
				Client.ClientEVSOperations.TaskResults taskresult = await System.Threading.Tasks.Task.Run(() =>
				{
					return m_threadExecute.ThreadInterfaceAsync(m_GlobalOp, strucSearch, strucRename, false, null);
				});

				// Success needs both the executed flag and an empty error text; otherwise no
				// output is read.
				if (taskresult.isExecuted && string.IsNullOrEmpty(taskresult.errors))
				{
					string sReadData = "";
					AttributeDetails sAttribData = new AttributeDetails();

					// The output file name comes from m_threadExecute.sOutData, which is read
					// after execution. An unreadable or empty file leaves userquota empty.
					if (objUtil.ReadUTF8file(m_GlobalOp.sAppPath + "\\" + m_GlobalOp.sLocalTemp + "\\", m_threadExecute.sOutData, ref sReadData, 0) && sReadData != "")
					{
						userquota = XMLParsing(m_GlobalOp, objUtil, sReadData, ref sAttribData, quotafromfile);
					}

					// The PTRY_ entry is reset to "0" and PTRYTIME_ is cleared after any
					// successful run, even when the output was empty.
					objUtil.WriteUserProfile((m_GlobalOp.sLogPath + IBCOMMON + "\\"), IBWINIDRIVEINI, ELMERAIDRIVE, "PTRY_" + m_GlobalOp.sUsername, "0");
					objUtil.WriteUserProfile((m_GlobalOp.sLogPath + IBCOMMON + "\\"), IBWINIDRIVEINI, ELMERAIDRIVE, "PTRYTIME_" + m_GlobalOp.sUsername, "");
				}
				else
				{
					// Only this exact error text, compared in lower case, raises the private-key
					// failure flag on the view model; other errors just return an empty string.
					if (taskresult.errors.ToLowerInvariant() == "encryption verification failed")
					{
						ViewModelServices.ViewModelService.Instance.IsPrivateKeyAuthenticationFailed = true;
					}
				}

			}
			catch (Exception ex)
			{
				objUtil.Write_Trace("Error in Quota.GetQuota: " + ex.Message.ToString());
			}

			return userquota;
		}

		// Parse the getquota results
		private string XMLParsing(Client.Utility.GlobalOperation m_GlobalOp, IDComponent.Utility.Util objUtil, string str, ref AttributeDetails attribs, bool bQuotafrom)
		{
			// Two formats are handled. The getquota output must contain SUCCESS and carries
			// totalquota and usedquota attributes. The getquotafrom output must contain both
			// quota_used and files_count. The tests use > 0, so a marker found at index 0 counts
			// as absent, and the stored values are used instead.
			string strQut = "";
			string userquota = string.Empty;

			try
			{
				if (!bQuotafrom)
				{
					if (str.IndexOf("SUCCESS") > 0)
					{
						bQuotaSuccess = true;
						// Example: for totalquota="1073741824", i moves past the opening quote and
						// i2 finds the closing quote, so Substring yields 1073741824. An empty
						// value leaves the field unchanged.
						int i = str.IndexOf("totalquota=\"");
						if (i >= 0)
						{
							i = i + "totalquota=\"".Length;
							int i2 = str.IndexOf("\"", i);
							string str1 = str.Substring(i, (i2 - i));
							if (str1 != "")
							{
								attribs.FileTotalQuota = str1;
							}
						}
						i = 0; //Assigning variable Value to zero to avoid using previous Value
						i = str.IndexOf("usedquota=\"");
						if (i >= 0)
						{
							i = i + "usedquota=\"".Length;
							int i2 = str.IndexOf("\"", i);
							string str1 = str.Substring(i, (i2 - i));
							if (str1 != "")
							{
								attribs.FileUsedQuota = str1;
							}
						}

						// A stored EVSUSEDQUOTA value replaces the parsed used size unless it is
						// empty or "0".
						objUtil.ReadUserProfile((m_GlobalOp.sLogPath + IBCOMMON + "\\" + m_GlobalOp.sUsername + "\\"), IBWINSERVERINI, ELMERAIDRIVE, "EVSUSEDQUOTA", ref strQut);
						if (strQut != "" && strQut != "0")
						{
							attribs.FileUsedQuota = strQut;
						}

						// The text is built first, and then WriteQuotaToINI stores the used value,
						// which may have been overridden above.
						userquota = CalculateandDisplayQuota(attribs, objUtil, m_GlobalOp);

						WriteQuotaToINI(attribs.FileUsedQuota, objUtil, m_GlobalOp);
					}
					else
					{
						//Loading with old value.....
						userquota = QuatoFromFile(objUtil, m_GlobalOp);
					}
				}
				else
				{
					if (str.IndexOf("quota_used") > 0 && str.IndexOf("files_count") > 0)
					{
						bQuotaSuccess = true;
						int i = str.IndexOf("quota_used=\"");
						if (i >= 0)
						{
							i = i + "quota_used=\"".Length;
							int i2 = str.IndexOf("\"", i);
							string str1 = str.Substring(i, (i2 - i));
							// Example: quota_used="524288 512" becomes "524288". A value without a
							// space makes LastIndexOf return -1, Substring throws, and the catch
							// leaves the result empty.
							str1 = str1.Substring(0, str1.LastIndexOf(" ")); //REMOVE THE BLOCK DATA IN FROM GETQUOTA
							str1 = str1.Trim();
							if (str1 != "")
							{
								attribs.FileUsedQuota = str1;
							}
						}
						string sQutp = "";
						// This format carries no total, so the total comes only from TQUOTA in the
						// profile; when TQUOTA is empty, FileTotalQuota keeps its initial value.
						objUtil.ReadUserProfile((m_GlobalOp.sLogPath + IBCOMMON + "\\" + m_GlobalOp.sUsername + "\\"), IBWINSERVERINI, ELMERAIDRIVE, "TQUOTA", ref sQutp);
						objUtil.ReadUserProfile((m_GlobalOp.sLogPath + IBCOMMON + "\\" + m_GlobalOp.sUsername + "\\"), IBWINSERVERINI, ELMERAIDRIVE, "EVSUSEDQUOTA", ref strQut);
						if (sQutp != "")
						{
							attribs.FileTotalQuota = sQutp;
						}
						if (strQut != "" && strQut != "0")
						{
							attribs.FileUsedQuota = strQut;
						}

						userquota = CalculateandDisplayQuota(attribs, objUtil, m_GlobalOp);

						WriteQuotaToINI(attribs.FileUsedQuota, objUtil, m_GlobalOp);
					}
					else
					{
						//Loading with old value.....
						userquota = QuatoFromFile(objUtil, m_GlobalOp);
					}
				}
			}
			catch (Exception ex)
			{
				objUtil.Write_Trace("Error in Quota.XMLParsing: " + ex.Message.ToString());
			}

			return userquota;
		}

		private void WriteQuotaToINI(string usedQuota, IDComponent.Utility.Util ObjUtil, Client.Utility.GlobalOperation GlobalOp)
		{
			string com_name_space = "";

			try
			{
				// The raw byte count is written before any parsing, so USPACEBYTES is updated even
				// if a later conversion throws and skips the remaining writes.
				ObjUtil.WriteUserProfile((GlobalOp.sLogPath + IBCOMMON + "\\" + GlobalOp.sUsername + "\\"), IBWINSERVERINI, ELMERAIDRIVE, "USPACEBYTES", usedQuota);

				Int64 space = System.Int64.Parse(IDComponent.Utility.Util.ConvertToType("int64", usedQuota));
				if (space != 0)
				{
					// Integer division to megabytes truncates: 5,242,880 bytes gives 5, and
					// 1,000,000 bytes gives 0.
					space = (space / 1024 / 1024);
				}
				ObjUtil.WriteUserProfile((GlobalOp.sLogPath + IBCOMMON + "\\" + GlobalOp.sUsername + "\\"), IBWINSERVERINI, ELMERAIDRIVE, "UsedSpace", space.ToString());

				ObjUtil.ReadUserProfile((GlobalOp.sLogPath + IBCOMMON + "\\" + GlobalOp.sUsername + "\\"), IBWINSERVERINI, ELMERAIDRIVE, "TQUOTA", ref com_name_space);

				// The total is read back from TQUOTA and converted the same way, so TotalSpace
				// follows whatever TQUOTA holds, not a value passed in.
				Int64 tSpace = System.Int64.Parse(IDComponent.Utility.Util.ConvertToType("int64", com_name_space));
				if (tSpace != 0)
				{
					tSpace = (tSpace / 1024 / 1024);
				}
				ObjUtil.WriteUserProfile((GlobalOp.sLogPath + IBCOMMON + "\\" + GlobalOp.sUsername + "\\"), IBWINSERVERINI, ELMERAIDRIVE, "TotalSpace", tSpace.ToString());

			}
			catch (Exception ex)
			{
				objUtil.Write_Trace("Error in Quota.WriteQuotaToINI: " + ex.Message.ToString());
			}
		}

		// Load the EVS Quotas from the ini file.
		private string QuatoFromFile(IDComponent.Utility.Util objUtil, Client.Utility.GlobalOperation GlobalOp)
		{
			string usedQuota = "";
			string limitQuota = "";
			string strQuota_total = "";

			string userquota = string.Empty;

			AttributeDetails objAtt = new AttributeDetails();

			try
			{
				objUtil.ReadUserProfile((GlobalOp.sLogPath + IBCOMMON + "\\" + GlobalOp.sUsername + "\\"), IBWINSERVERINI, ELMERAIDRIVE, "TQUOTA", ref strQuota_total);
				objUtil.ReadUserProfile((GlobalOp.sLogPath + IBCOMMON + "\\" + GlobalOp.sUsername + "\\"), IBWINSERVERINI, ELMERAIDRIVE, "QUOTALIMIT", ref limitQuota);
				objUtil.ReadUserProfile((GlobalOp.sLogPath + IBCOMMON + "\\" + GlobalOp.sUsername + "\\"), IBWINSERVERINI, ELMERAIDRIVE, "USPACEBYTES", ref usedQuota);

				// A percentage is shown only when both the used and total values are stored. An
				// rsync user with just a total sees "0 KB" of that total, an rsync user with no
				// total gets an empty string, and everyone else gets the calculate prompt.
				if (usedQuota != "" && strQuota_total != "")
				{
					objAtt.FileTotalQuota = strQuota_total;
					objAtt.FileUsedQuota = usedQuota;

					// Calculating the percentage of quota used.
					userquota = CalculateandDisplayQuota(objAtt, objUtil, GlobalOp);
				}
				else if (Client.Utility.UserDetails.GetUserDetailsObj().bIsRsyncUser)
				{
					if (!string.IsNullOrEmpty(strQuota_total))
					{
						strResourceValue = Utility.LocalizationUtility.GetLocalizationString("MSG_OF");
						// Falls back to the English text when the localization lookup returns
						// nothing; the same pattern appears at 293, 365 and 386.
						strResourceValue = string.IsNullOrEmpty(strResourceValue) ? " of " : strResourceValue;
						userquota = "0 KB" + strResourceValue + FormatSize(strQuota_total);
					}
				}
				else
				{
					strResourceValue = Utility.LocalizationUtility.GetLocalizationString("MSG_CALC_QUOTA");
					strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "Click to calculate used quota" : strResourceValue;
					userquota = strResourceValue;
				}

			}
			catch (Exception ex)
			{
				objUtil.Write_Trace("Error in Quota.QuatoFromFile: " + ex.Message.ToString());
			}

			return userquota;
		}

		// Calculating the percentage of quota used.
		private string CalculateandDisplayQuota(AttributeDetails sAttribs, IDComponent.Utility.Util ObjUtil, Client.Utility.GlobalOperation GlobalOp)
		{
			// Returns the localized quota text and, as a side effect, writes QUOTALIMIT into the
			// user's server profile.
			string totalQuota = "";
			string usedQuota = "";
			int nOverQuota = 0;
			string strQuota = "";

			string strSubAcc = string.Empty;

			try
			{
				totalQuota = sAttribs.FileTotalQuota;
				usedQuota = sAttribs.FileUsedQuota;
				ObjUtil.ReadUserProfile((GlobalOp.sLogPath + IBCOMMON + "\\" + GlobalOp.sUsername + "\\"), IBWINSERVERINI, ELMERAIDRIVE, "SUBACC", ref strSubAcc);

				// Empty or "0" strings skip the division, so nOverQuota stays 0 and the limit flag
				// ends up "0".
				if (usedQuota != "" && usedQuota != "0" && totalQuota != "" && totalQuota != "0")
				{
					Double usedQuotaValue = Convert.ToDouble(usedQuota);
					Double totalQuotaValue = Convert.ToDouble(totalQuota);

					// The cast truncates: used 999 of total 1000 gives 99, while 1100 of 1000
					// gives 110, which reaches the limit check below.
					nOverQuota = (int)((usedQuotaValue / totalQuotaValue) * 100);
					// Mobile-only accounts show only the used space, with no total.
					if (!ObjUtil.CheckforMobileOnlyAcc(GlobalOp.sUsername))
					{
						double d = System.Convert.ToDouble(usedQuota);

						// Sub-accounts show used space only, or nothing when the used value is not
						// positive. Rsync sub-accounts also show the total.
						if (strSubAcc == "true")
						{
							if (d > 0)
							{
								if (Client.Utility.UserDetails.GetUserDetailsObj().bIsRsyncUser)
								{
									strQuota = Utility.LocalizationUtility.GetLocalizationString("SPACE_USED") + FormatSize(usedQuota) + " " + Utility.LocalizationUtility.GetLocalizationString("MSG_OF") + " " + FormatSize(totalQuota);
								}
								else
								{
									strQuota = Utility.LocalizationUtility.GetLocalizationString("SPACE_USED") + FormatSize(usedQuota);
								}
							}
							else
							{
								strQuota = "";
							}
						}
						else
						{
							if (d > 0)
							{
								// The MSG_OF_USED resource is formatted with the used size as
								// argument 0 and the total as argument 1.
								strQuota = string.Format(Utility.LocalizationUtility.GetLocalizationString("MSG_OF_USED"), FormatSize(usedQuota), FormatSize(totalQuota));
							}
							else
							{
								// Reached when the used string passes the checks above but parses
								// to zero or less, such as "0.0".
								strQuota = Utility.LocalizationUtility.GetLocalizationString("LBL_QUOTA") + FormatSize(totalQuota);
							}
						}
					}
					else
					{
						strResourceValue = Utility.LocalizationUtility.GetLocalizationString("MSG_USED_SPACE");
						strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "Used space: " : strResourceValue;
						strQuota = strResourceValue + FormatSize(usedQuota);
					}
				}
				else //when the quota values are not readalbe.
				{
					nOverQuota = 0;
					if (!ObjUtil.CheckforMobileOnlyAcc(GlobalOp.sUsername))
					{
						if (strSubAcc == "true")
						{
							strQuota = "";
						}
						else
						{
							strQuota = Utility.LocalizationUtility.GetLocalizationString("LBL_QUOTA") + FormatSize(totalQuota);
						}
					}
					else
					{
						strResourceValue = Utility.LocalizationUtility.GetLocalizationString("MSG_USED_SPACE");
						strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "Used space: " : strResourceValue;
						strQuota = strResourceValue + "0 KB";
					}
				}

				string userPlan = "";
				ObjUtil.ReadUserProfile((GlobalOp.sLogPath + IBCOMMON + "\\" + GlobalOp.sUsername + "\\"), IBWINSERVERINI, ELMERAIDRIVE, "PLAN", ref userPlan);

				// QUOTALIMIT becomes "1" only when usage is at or above 100%, the trimmed plan
				// equals Unpaid ignoring case, the application is not Basic, and the account is
				// not a sub-account; otherwise it is "0".
				if (nOverQuota >= 100)
				{
					if (userPlan.Trim().ToLower() == "Unpaid".ToLower() && Client.Utility.UserDetails.IDRIVEAPPLICATION != (int)eCustomers.Basic && strSubAcc.ToLower() != "true")
					{
						ObjUtil.WriteUserProfile((GlobalOp.sLogPath + IBCOMMON + "\\" + GlobalOp.sUsername + "\\"), IBWINSERVERINI, ELMERAIDRIVE, "QUOTALIMIT", "1");
					}
					else
					{
						ObjUtil.WriteUserProfile((GlobalOp.sLogPath + IBCOMMON + "\\" + GlobalOp.sUsername + "\\"), IBWINSERVERINI, ELMERAIDRIVE, "QUOTALIMIT", "0");
					}
				}
				else
				{
					ObjUtil.WriteUserProfile((GlobalOp.sLogPath + IBCOMMON + "\\" + GlobalOp.sUsername + "\\"), IBWINSERVERINI, ELMERAIDRIVE, "QUOTALIMIT", "0");
				}

				if (bQuotaSuccess)
				{
					if (nOverQuota >= 100)
					{
						if (userPlan.Trim().ToLower() == "Unpaid".ToLower() && Client.Utility.UserDetails.IDRIVEAPPLICATION != (int)eCustomers.Basic && strSubAcc.ToLower() != "true")
						{
							ObjUtil.WriteUserProfile((GlobalOp.sLogPath + IBCOMMON + "\\" + GlobalOp.sUsername + "\\"), IBWINSERVERINI, ELMERAIDRIVE, "QUOTALIMIT", "1");
						}
						else
						{
							ObjUtil.WriteUserProfile((GlobalOp.sLogPath + IBCOMMON + "\\" + GlobalOp.sUsername + "\\"), IBWINSERVERINI, ELMERAIDRIVE, "QUOTALIMIT", "0");
						}
					}
					else
					{
						ObjUtil.WriteUserProfile((GlobalOp.sLogPath + IBCOMMON + "\\" + GlobalOp.sUsername + "\\"), IBWINSERVERINI, ELMERAIDRIVE, "QUOTALIMIT", "0");
					}
				}

			}
			catch (Exception ex)
			{
				objUtil.Write_Trace("Error in Quota.CalculateandDisplayQuota: " + ex.Message.ToString());
			}

			return strQuota;
		}

		/// <summary>
		/// Logs through a new Util built from the paths of a new GlobalOperation, not the user's
		/// paths. If that throws, it falls back to the instance objUtil.
		/// </summary>
		public void Write_Trace(string str)
		{
			try
			{
				Client.Utility.GlobalOperation m_GlobalOp = new Client.Utility.GlobalOperation();
				IDComponent.Utility.Util objUtil = new IDComponent.Utility.Util(m_GlobalOp.sLogPath, m_GlobalOp.sEXEPath);
				objUtil.Write_Trace(str);
			}
			catch (Exception ex)
			{
				objUtil.Write_Trace("Error in Quota.CalculateandDisplayQuota: " + ex.Message.ToString());
			}
		}

		/// <summary>
		/// Returns the minutes since the stored timestamp. A missing or short value is replaced
		/// with the current time and yields 0, and any exception also yields 0.
		/// </summary>
		public double GetQutoafromTimeDifferent(string sUserName, IDComponent.Utility.Util objUtil, Client.Utility.GlobalOperation GlobalOp)
		{
			try
			{
				string sResult = "";
				objUtil.ReadUserProfile((GlobalOp.sAppPath + IBCOMMON + "\\"), IBWINIDRIVEINI, ELMERAIDRIVE, sUserName + "_QuotaFrom", ref sResult);
				if (sResult != "")
				{
					string[] arrSplit = sResult.Split("/".ToCharArray());
					if (arrSplit.Length >= 5)
					{
						// The parts are read back in the order they are written: year from index
						// 2, month 0, day 1, hour 3, minute 4, second 5.
						DateTime Pvsdttime = new DateTime(
							System.Int32.Parse(IDComponent.Utility.Util.ConvertToType("Int32", arrSplit[2])),
							System.Int32.Parse(IDComponent.Utility.Util.ConvertToType("Int32", arrSplit[0])),
							System.Int32.Parse(IDComponent.Utility.Util.ConvertToType("Int32", arrSplit[1])),
							System.Int32.Parse(IDComponent.Utility.Util.ConvertToType("Int32", arrSplit[3])),
							System.Int32.Parse(IDComponent.Utility.Util.ConvertToType("Int32", arrSplit[4])),
							System.Int32.Parse(IDComponent.Utility.Util.ConvertToType("Int32", arrSplit[5])));

						// Now is rebuilt without fractions of a second, so the difference is in
						// whole seconds. For example, 10:00:00 stored and 10:07:30 now gives 7.5.
						TimeSpan timediff = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second) - Pvsdttime;
						return timediff.TotalMinutes;
					}
					// A stored value with fewer than five parts is overwritten with the current
					// time, so the next call can parse it.
					objUtil.WriteUserProfile((GlobalOp.sAppPath + IBCOMMON + "\\"), IBWINIDRIVEINI, ELMERAIDRIVE, sUserName + "_QuotaFrom", DateTime.Now.Month.ToString("00") + "/" + DateTime.Now.Day.ToString("00") + "/" + DateTime.Now.Year.ToString("0000") + "/" + DateTime.Now.Hour + "/" + DateTime.Now.Minute + "/" + DateTime.Now.Second);
					return 0;
				}
				objUtil.WriteUserProfile((GlobalOp.sAppPath + IBCOMMON + "\\"), IBWINIDRIVEINI, ELMERAIDRIVE, sUserName + "_QuotaFrom", DateTime.Now.Month.ToString("00") + "/" + DateTime.Now.Day.ToString("00") + "/" + DateTime.Now.Year.ToString("0000") + "/" + DateTime.Now.Hour + "/" + DateTime.Now.Minute + "/" + DateTime.Now.Second);
				return 0;
			}
			catch (Exception ex)
			{
				objUtil.Write_Trace("Error in Quota.GetQutoafromTimeDifferent: " + ex.Message.ToString());
				return 0;
			}
		}

		/// <summary>
		/// Converts the byte string through ConvertToType and Util.FormatSize; if anything throws,
		/// it logs the error and returns "0".
		/// </summary>
		public string FormatSize(string bytes)
		{
			try
			{
				Client.Utility.GlobalOperation GlobalOp = new Client.Utility.GlobalOperation();
				return (IDComponent.Utility.Util.FormatSize(System.Int64.Parse(IDComponent.Utility.Util.ConvertToType("int64", bytes)))).ToString();
			}
			catch (Exception ex)
			{
				objUtil.Write_Trace("Error in Quota.FormatSize: " + ex.Message.ToString());
				return "0";
			}
		}
	}
}
