/*
 * Backs the activity log window: it lists log entries from the log manager for a chosen period,
 * shows the selected entry's summary and details, and removes or copies entries on request.
 * Construction creates the three commands, then builds the period list, whose default one-week
 * period fills LogItems; the first item is then selected, which fills Summary and Details.
 * Removing an entry deletes its record from the XML files in the log folder and, when the record
 * points at the entry's file, that session file too. The loading and command methods catch errors
 * and write them to the trace instead of rethrowing.
 */
namespace TalmeLin.ViewModels
{
    #region Using...
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Diagnostics;
    using  TalmeLin.Utility;
    using System.Windows;
    using TalmeLin.Commands;
    using IDComponent;
    using TalmeLin.BaseViewModels;
    using IDComponent.Log;
    using IDComponent.Log4NetWrapper;
    using IDComponent.Utility;
    using System.Xml;
    #endregion
    /// <summary>
    /// Log window Detail data class
    /// </summary>
    public class ActivityLogWindowDetails
    {
        public string Operation { get; set; }
        public string Duration { get; set; }
        public string Status { get; set; }
        public int Files { get; set; }
        /// <summary>
        /// With ImageIndex, this value picks out the entry's record when it is deleted from the XML
        /// files.
        /// </summary>
        public DateTime DateTime { get; set; }
        public string FilePath { get; set; }
        /// <summary>
        /// Set by the view; RemoveSelectedItemsCommandExecute and Archive act only on items with
        /// this flag.
        /// </summary>
        public bool IsSelected { get; set; }
        /// <summary>
        /// Filled from the OperationIndex column; DeleteFromXMLFile compares its text with a
        /// record's optype element.
        /// </summary>
        public int ImageIndex { get; set; }
    }
    public class ActivityLogWindowViewModel : BaseViewModel
    {
        #region Private Members

        /// <summary>
        /// Column names read from each row of the log manager's table when building
        /// ActivityLogWindowDetails items.
        /// </summary>
        private static readonly string ACTIVITY_LOG_FILE_PATH = "LogFilePath";
        private static readonly string ACTIVITY_LOG_OPERATION_INDEX = "OperationIndex";
        private static readonly string ACTIVITY_LOG_DATETIME = "DateTime";
        private static readonly string ACTIVITY_LOG_DURATION = "Duration";
        private static readonly string ACTIVITY_LOG_STATUS = "Status";
        private static readonly string ACTIVITY_LOG_FILES = "Files";

        private static readonly string LOG_FOLDER_PATH = "C:\\ProgramData\\BriveDor\\";

        private static readonly string LOG_ITEMS_SORT_CRITERIA = "DateTime DESC";

        private string summary ;
        private string details ;
        private bool shouldDisplayEntireLogs ;
        private ActivityLogWindowDetails selectedLogItem ;
        private int selectedLogPeriod ;
        private ObservableCollection<ActivityLogWindowDetails> logItems;
        /// <summary>
        /// Used in this class only to write error traces.
        /// </summary>
        private Util objUtil = new Util(CurrentUserData.AppPath, CurrentUserData.ExePath);
        #endregion

        #region Constructor
        /// <summary>
        /// constructor of ActivityLogWindowViewModel
        /// </summary>
        public ActivityLogWindowViewModel()
        {
            // Every command can always execute; ViewEntireLogCommand relies on its handler
            // catching the error when nothing is selected.
            ViewEntireLogCommand = new RelayCommand((o) => { ViewEntireLogCommandExecute(); }, (o) => { return true; });
            RemoveSelectedItemsCommand = new RelayCommand((o) => { RemoveSelectedItemsCommandExecute(); }, (o) => { return true; });
            RemoveAllItemsCommand = new RelayCommand((o) => { RemoveAllItemsCommandExecute(); }, (o) => { return true; });
            // Must run before the selection below, because setting SelectedLogPeriod inside it is
            // what fills LogItems.
            AddLogPeriods();

            // LogItems stays null when the log folder is missing or loading fails, hence the null
            // check.
            if (LogItems != null && LogItems.Any())
            {
                SelectedLogItem = LogItems.FirstOrDefault();
            }
        }
        #endregion

        #region Public Getters and Setters
        public string Summary
        {
            get
            {
                return summary;
            }
            set
            {
                // Each of these setters raises PropertyChanged only when the value actually
                // changes.
                if (summary != value)
                {
                    summary = value;
                    RaisePropertyChanged("Summary");
                }
            }
        }

        public string Details
        {
            get
            {
                return details;
            }
            set
            {
                if (details != value)
                {
                    details = value;
                    RaisePropertyChanged("Details");
                }
            }
        }

        public bool ShouldDisplayEntireLogs
        {
            get
            {
                return shouldDisplayEntireLogs;
            }
            set
            {
                if (shouldDisplayEntireLogs != value)
                {
                    shouldDisplayEntireLogs = value;
                    RaisePropertyChanged("ShouldDisplayEntireLogs");
                }
            }
        }

        public RelayCommand ViewEntireLogCommand { get; set; }
        public RelayCommand RemoveSelectedItemsCommand { get; set; }
        public RelayCommand RemoveAllItemsCommand { get; set; }

        public ActivityLogWindowDetails SelectedLogItem
        {
            get
            {
                return selectedLogItem;
            }
            set
            {
                if (this.selectedLogItem != value)
                {
                    this.selectedLogItem = value;
                    // The property name is raised so bindings on SelectedLogItem are told of the
                    // change.
                    RaisePropertyChanged("SelectedLogItem");

                    // Setting null clears the selection but leaves the last Summary and Details
                    // text in place.
                    if (this.selectedLogItem != null)
                    {
                        UpdateSummaryAndDetails(this.selectedLogItem.FilePath);
                    }
                }
            }
        }

        public int SelectedLogPeriod
        {
            get
            {
                return selectedLogPeriod;
            }
            // Index 0 to 3 follows the order of LogPeriods: 7, 14 and 31 days, then all days back
            // to DateTime.MinValue, so every entry; any other value falls back to 7. The list is
            // reloaded on every set, even when the value does not change.
            set
            {
                this.selectedLogPeriod = value;
                RaisePropertyChanged("SelectedLogItem");
                int days;

                switch (value)
                {
                    case 0:
                        days = 7;
                        break;
                    case 1:
                        days = 14;
                        break;
                    case 2:
                        days = 31;
                        break;
                    case 3:
                        days = (DateTime.Now.Date - DateTime.MinValue).Days;
                        break;
                    default:
                        days = 7;
                        break;
                }

                LoadLogsFromLogManager(days);
            }
        }

        public List<string> LogPeriods { get; set; }

        public ObservableCollection<ActivityLogWindowDetails> LogItems
        {
            get
            {
                return logItems;
            }
            set
            {
                // A null assignment is ignored, so a failed load keeps the previous list.
                if (value != null)
                {
                    logItems = value;
                    RaisePropertyChanged("LogItems");
                }
            }
        }
        #endregion

        #region Private Methods
        private void UpdateSummaryAndDetails(string filePath)
        {
            try
            {
                // Clearing first means an empty path, a missing file or an error leaves both panes
                // empty and the flag false; the flag becomes true only where part of a large file
                // is shown.
                this.ShouldDisplayEntireLogs = false;
                this.Summary = string.Empty;
                this.Details = string.Empty;

                if (!string.IsNullOrEmpty(filePath))
                {
                    var logFile = new FileInfo(filePath);

                    if (logFile.Exists)
                    {
                        this.Summary = LogManager.Instance.GetLogSummarySection(filePath).Trim().Replace("\0", string.Empty);

                        // open entire activity log file if its size <= 500 KB
                        // or else open the last 100 KB only
                        if (logFile.Length < 512000)
                        {
                            this.Details = LogManager.Instance.GetLogDetailsSection(filePath).Trim().Replace("\0", string.Empty);
                        }
                        else
                        {
                            string sTextContent = ViewModelUtility.IdComponentUtility.ReadLogFile(filePath,'\n', 102400L, 2);
                            // A result of one character or less is ignored, leaving Details empty
                            // and the flag false.
                            if (sTextContent.Length > 1)
                            {
                                //If sTextContent contains [SUMMARY:], remove that part from sTextContent
                                int SummaryPosition = sTextContent.LastIndexOf("[SUMMARY:]");
                                // Cutting at the last [SUMMARY:] drops it and everything after it,
                                // so the summary is not repeated inside the details.
                                if(SummaryPosition>=0)
                                    sTextContent = sTextContent.Remove(SummaryPosition);

                                //Remove [DETAILS] since a part of the text is being removed from the original header.
                                if (sTextContent.Contains("[DETAILS:]"))
                                {
                                    sTextContent = sTextContent.Replace("[DETAILS:]", "[FILES]");
                                }

                                this.Details = sTextContent.Trim() +System.Environment.NewLine;

                                this.ShouldDisplayEntireLogs = true;
                            }
                        }
                    }
                }
            }
            catch(Exception ex){
                objUtil.Write_Trace("Error in ActivityLogWindowViewModel.UpdateSummaryAndDetails: " + ex.Message.ToString());
            }
        }

        private void ViewEntireLogCommandExecute()
        {
            try
            {
                // A selectedLogItem of null throws NullReferenceException here, which the catch
                // writes to the trace; a path that no longer exists does nothing.
                if (File.Exists(this.selectedLogItem.FilePath)) {
                    Process.Start("notepad.exe", this.selectedLogItem.FilePath);
                }
            }
            catch
            (Exception ex)
            {
                objUtil.Write_Trace("Error in ActivityLogWindowViewModel.ViewEntireLogCommandExecute: " + ex.Message.ToString());
            }
        }

        private void RemoveAllItemsCommandExecute()
        {
            try
            {
                if (MessageBox.Show("Would you like to remove all items", "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    // DeleteFromXMLFile's false result is ignored, so the list is cleared even
                    // when a record could not be removed.
                    foreach (var item in LogItems)
                    {
                        if (item != null)
                        {
                            string logfolder = ViewModelUtility.IdComponentUtility.GetLogFolderPath(CurrentUserData.AppPath);
                            this.DeleteFromXMLFile(logfolder, item);
                        }
                    }
                    // SelectedLogItem is not reset here, so the text panes are cleared directly.
                    LogItems.Clear();
                    this.Summary = string.Empty;
                    this.Details = string.Empty;
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in ActivityLogWindowViewModel.RemoveAllItemsCommandExecute: " + ex.Message.ToString());
            }
        }

        private void RemoveSelectedItemsCommandExecute()
        {
            try
            {
                if (MessageBox.Show("Would you like to remove selected item(s)", "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    // The selected items are copied into a new list first, because removing from
                    // LogItems while enumerating the live Where query would throw
                    // InvalidOperationException.
                    foreach (var item in new List<ActivityLogWindowDetails>(LogItems.Where(x => x.IsSelected)))
                    {
                        if (item != null)
                        {
                            string logfolder = ViewModelUtility.IdComponentUtility.GetLogFolderPath(CurrentUserData.AppPath);
                            this.DeleteFromXMLFile(logfolder, item);
                        }
                        LogItems.Remove(item);
                    }                    
                }

                // Runs whether or not the user confirmed. When the first item is already
                // SelectedLogItem, the setter sees no change and the panes keep their current
                // text.
                if (LogItems.Any())
                {
                    this.SelectedLogItem = LogItems.FirstOrDefault();
                }
                else
                {
                    this.Summary = string.Empty;
                    this.Details = string.Empty;
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in ActivityLogWindowViewModel.RemoveSelectedItemsCommandExecute: " + ex.Message.ToString());
            }
        }

        private void AddLogPeriods()
        {
            // The order of the four entries must match the index switch in SelectedLogPeriod;
            // setting index 0 afterwards loads the last week of logs.
            this.LogPeriods = new List<string>();
            this.LogPeriods.Add(LocalizationUtility.GetLocalizationString("LV_FILTER_ONE_WEEK"));
            this.LogPeriods.Add(LocalizationUtility.GetLocalizationString("LV_FILTER_TWO_WEEKS"));
            this.LogPeriods.Add(LocalizationUtility.GetLocalizationString("LV_FILTER_ONE_MONTH"));
            this.LogPeriods.Add(LocalizationUtility.GetLocalizationString("LV_FILTER_BEGINNINF_OF_TIME"));
            this.SelectedLogPeriod = 0;
        }

        private void LoadLogsFromLogManager(int days)
        {
            try
            {
                string logFolderPath = ViewModelUtility.IdComponentUtility.GetLogFolderPath(CurrentUserData.AppPath.TrimEnd('\\'));
                if (Directory.Exists(logFolderPath))
                {
                    // The cutoff is today's midnight minus days, so days 7 gives midnight seven
                    // days before today, and the all-time option reaches exactly
                    // DateTime.MinValue. LogItems is replaced only when the folder exists and
                    // loading succeeds.
                    var rows = LogManager.Instance.GetLogDetails(logFolderPath, DateTime.Now.Date.Subtract(new TimeSpan(days, 0, 0, 0, 0)), true).Select(string.Empty);

                    var items = rows?.Select(row =>
                        new ActivityLogWindowDetails()
                        {
                            FilePath = row.ValueOrDefault<string>(ACTIVITY_LOG_FILE_PATH),
                            Operation = row.ValueOrDefault<string>("Operation"),
                            DateTime = row.ValueOrDefault<DateTime>(ACTIVITY_LOG_DATETIME),
                            Duration = row.ValueOrDefault<string>(ACTIVITY_LOG_DURATION),
                            Status = row.ValueOrDefault<string>(ACTIVITY_LOG_STATUS),
                            Files = row.ValueOrDefault<int>(ACTIVITY_LOG_FILES),
                            ImageIndex = row.ValueOrDefault<int>(ACTIVITY_LOG_OPERATION_INDEX)
                        }).ToList();

                    this.LogItems = new ObservableCollection<ActivityLogWindowDetails>(items);
                }
                else
                {
                    objUtil.Write_Trace("Log Path doesn't exist : " + logFolderPath);
                }
            }
            catch(Exception ex)
            {
                objUtil.Write_Trace("Error in ActivityLogWindowViewModel.LoadLogsFromLogManager: " + ex.Message.ToString());
            }
        }

        /* Archives selected logs to the folder as selected by the user */
        public void Archive(string folderPath)
        {
            try
            {
                // Each selected entry with a path is copied into folderPath under its own file
                // name; without write access a message is shown and nothing is copied.
                if (ViewModelUtility.IdComponentUtility.ChkforWriteAccess_Folder(folderPath))
                {
                    foreach (var item in LogItems.Where(x => x.IsSelected))
                    {
                        if (item != null && !string.IsNullOrEmpty(item.FilePath))
                        {
                            var logFilePath = item.FilePath;
                            var fileName = Path.GetFileName(logFilePath);
                            LogManager.Instance.CopyLogFile(logFilePath, folderPath + "\\" + fileName);
                            Logger.Instance.WriteLog("From Archive...");
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Write access denied to " + folderPath,"",MessageBoxButton.OK);
                }
            }
            catch(Exception ex)
            {
                objUtil.Write_Trace("Error in ActivityLogWindowViewModel.Archive: " + ex.Message.ToString());
            }
        }
        /*------------------------------------------------------------------------------------------------------+
        ' * PURPOSE      : Delete the given item from the XML file                                                      *
        ' *                and its session log file.                                        *
        ' * PARAMETERS   : logFolder, item                                    *
        ' *                                                                                                      *
        ' *                                                                                                      *
        ' * RETURNS      : Boolean, True on Success                                                              *
        ' +------------------------------------------------------------------------------------------------------*/
        //Deleting with help of OperationType and Time
        public bool DeleteFromXMLFile(string logFolder,ActivityLogWindowDetails item)
        {
            // A record matches when its DateTime and optype equal the item's time and ImageIndex.
            // Only the first match is removed, after which both loops stop. Returns true whenever
            // the folder exists, even if nothing matched, and false when the folder is missing or
            // an error is caught.
            string OperationType = item.ImageIndex.ToString();
            DateTime time = item.DateTime;            

            string sLogPath = string.Empty;

            try
            {
                // With no FilePath, sLogPath stays empty, so the session file is deleted only when
                // a record's logfile text is empty too.
                if(item.FilePath != null)
                {
                    sLogPath = item.FilePath.ToString();
                }

                if (Directory.Exists(logFolder))
                {
                    string[] files = Directory.GetFiles(logFolder, "*.xml");

                    bool fIsDelete = false;
                    foreach (string file in files)
                    {
                        if (File.Exists(file))
                        {
                            XmlDocument Doc = new XmlDocument();
                            // A null resolver stops external resources such as DTDs from being
                            // fetched while the file loads.
                            Doc.XmlResolver = null;
                            Doc.Load(file);
                            if (Doc.ChildNodes.Count > 0)
                            {
                                foreach (XmlNode nlt in Doc.SelectNodes("/records/record"))
                                {
                                    string strXMLTime = string.Empty;
                                    string strLogTime = string.Empty;

                                    try
                                    {
                                        // Both sides use the default DateTime.ToString(), which
                                        // drops fractions of a second, so an item time differing
                                        // only in milliseconds still matches. When the record text
                                        // does not fit the month-day-year hour:minute:second
                                        // pattern, the catch instead compares the raw text with
                                        // the item time written in that pattern.
                                        strXMLTime = DateTime.ParseExact(nlt["DateTime"].InnerText, "MM-dd-yyyy H:mm:ss", System.Globalization.CultureInfo.InvariantCulture).ToString();
                                        strLogTime = time.ToString();
                                    }
                                    catch 
                                    {
                                        strXMLTime = nlt["DateTime"].InnerText;
                                        strLogTime = time.ToString("MM-dd-yyyy H:mm:ss");
                                    }


                                    // The logfile check below only decides whether the session
                                    // file is deleted; the record itself is removed whenever time
                                    // and optype match.
                                    if (strXMLTime == strLogTime && nlt["optype"].InnerText == OperationType)
                                    {
                                        if (nlt["logfile"] != null && nlt["logfile"].InnerText == sLogPath)
                                        {
                                            LogManager.Instance.DeleteSessionFile(nlt["logfile"].InnerText);
                                        }

                                        nlt.ParentNode.RemoveChild(nlt);
                                        fIsDelete = true;
                                        break;
                                    }
                                }
                                // The file is saved even when none of its records matched.
                                Doc.Save(file);

                                // A file left with no records is deleted.
                                if (Doc.SelectNodes("/records/record").Count <= 0)
                                {
                                    Util.Delete(false, file);
                                }
                            }

                            if (fIsDelete)
                            {
                                break;
                            }

                        }
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in ActivityLogWindowViewModel.DeleteFromXMLFile: " + ex.Message.ToString());
                return false;
            }
            return false;
        }
        #endregion
    }
}
