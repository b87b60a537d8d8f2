/*
 * Collects a user's e-mail, contact number, ticket number and message in a tray dialog, then
 * builds a diagnostic report and posts it as form data. The constructor loads resources, resolves
 * the local and app-data folders, and prefills the fields from the user profile and the
 * AutoComp.ini suggestion store. Typing in a field runs a change command that refills the shared
 * SuggestionList, and picking an entry copies it back and closes that popup. SendReportCommand
 * validates the input and starts a BackgroundWorker. Its DoWork gathers system details, logs and
 * locale data and posts them, and RunWorkerCompleted then updates the suggestion store and the
 * status text on the UI thread.
 */
using IDComponent.AppResource;
using IDComponent.Connect;
using IDComponent.Utility;
using TalmeLin.BaseViewModels;
using TalmeLin.Commands;
using TalmeLin.Utility;
using TalmeLin.Utility.TrayUtility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;
using System.Windows.Forms;

namespace TalmeLin.ViewModels.TrayViewModels
{
    /// <summary>
    /// Both validation interfaces are implemented. The IDataErrorInfo indexer checks the e-mail
    /// format whenever it is asked, while the INotifyDataErrorInfo side reports errors only after
    /// ValidateInput has set HasErrors and raised ErrorsChanged. Property notifications go through
    /// RaisePropertyChanged from BaseViewModel with the property name passed as a string, so
    /// renaming a property means changing that string as well.
    /// </summary>
    public class ErrorReportViewModel : BaseViewModel, INotifyDataErrorInfo, IDataErrorInfo
    {
        #region Variables
        /// <summary>
        /// Built in the constructor from LOCALPATH and FILEPATHNAME and used for every profile, INI
        /// and trace call in this class. That includes calls on the worker thread in DoWork, which
        /// first creates a new instance if this field is null.
        /// </summary>
        private Util objUtil;
        /// <summary>
        /// Result of the last send. DoWork writes it on the worker thread and RunWorkerCompleted
        /// reads it on the UI thread. The completed event is raised only after DoWork has returned,
        /// so the read sees the value from the same run.
        /// </summary>
        private bool bSuccess;
        /// <summary>
        /// These are Win32 LCType values for GetLocaleInfo, and GetSystemRegionalInfo passes eight
        /// of them. The int constants can be passed to the uint parameter because a non-negative
        /// constant converts implicitly.
        /// </summary>
        private const uint LOCALE_SYSTEM_DEFAULT = 0x0400;
        private const uint LOCALE_SDECIMAL = 0x0000000E;
        public const int LOCALE_ILANGUAGE = 0x00000001;
        public const int LOCALE_SLANGUAGE = 0x00000002;
        public const int LOCALE_SENGLANGUAGE = 0x00001001;
        public const int LOCALE_SABBREVLANGNAME = 0x00000003;
        public const int LOCALE_SNATIVELANGNAME = 0x00000004;
        public const int LOCALE_STHOUSAND = 0x0000000F;
        public const int LOCALE_SDATE = 0x0000001D;
        public const int LOCALE_STIME = 0x0000001E;
        public const int LOCALE_SSHORTDATE = 0x0000001F;
        public const int LOCALE_SLONGDATE = 0x00000020;
        public const int LOCALE_STIMEFORMAT = 0x00001003;
        public const int LOCALE_ICOUNTRY = 0x00000005;
        public const int LOCALE_SCOUNTRY = 0x00000006;
        public const int LOCALE_SENGCOUNTRY = 0x00001002;
        public const int LOCALE_SABBREVCTRYNAME = 0x00000007;
        public const int LOCALE_SNATIVECTRYNAME = 0x00000008;
        public const int LOCALE_IGEOID = 0x0000005B;
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HT_CAPTION = 0x2;
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool ReleaseCapture();
        /// <summary>
        /// A LANGID is the low 16 bits of a locale id, and with the default sort order the two are
        /// equal. GetSystemRegionalInfo therefore passes this value straight to GetLocaleInfo as
        /// the locale.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern UInt16 GetSystemDefaultLangID();
        [DllImport("kernel32.dll")]
        private static extern UInt16 GetUserDefaultLCID();
        /// <summary>
        /// Declared without a CharSet, so the runtime marshals the StringBuilder as ANSI text and
        /// binds the ANSI entry point. It writes at most cchData characters into lpLCData and
        /// returns the count written, including the terminating null, or 0 on failure. That is why
        /// every caller checks for a positive result before reading the buffer.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetLocaleInfo(uint Locale, uint LCType, [Out] StringBuilder lpLCData, int cchData);
        /// <summary>
        /// One worker per view model. Its DoWork and RunWorkerCompleted handlers are attached once
        /// in the constructor, so each RunWorkerAsync call runs that same pair with the argument
        /// array passed in.
        /// </summary>
        BackgroundWorker bgSendErrorReport;
        string userName;
        ObservableCollection<string> suggestionList;
        string emailAddress;
        string contactNo;
        string ticketNum;
        string message;
        /// <summary>
        /// A popup flag is opened only by its change command, when the prefix filter leaves at
        /// least one suggestion. It is closed when the filter finds none, when the store has no
        /// entries for that field, or when a suggestion is picked.
        /// </summary>
        bool isEmailSuggestionOpen;
        bool isContactOpen;
        bool isTicketOpen;
        bool canSendErrorReport;
        bool messageError;
        string statusMessage;
        /// <summary>
        /// Backing field for SendStatus. It is cleared at the start of every send attempt and set
        /// again each time StatusMessage gets new text, both for the in-progress text and for the
        /// final result.
        /// </summary>
        bool sendStatus;
        #endregion Variables

        #region Commands
        /// <summary>
        /// Backing fields for the commands. Each one stays null until the first read of its
        /// property below creates it.
        /// </summary>
        RelayCommand emailNameChanged;
        RelayCommand autoListChanged;
        RelayCommand contactNumChanged;
        RelayCommand contactChanged;
        RelayCommand ticketNameChanged;
        RelayCommand ticketListChanged;
        RelayCommand sendReport;
        RelayCommand emailNameCommit;
        RelayCommand closePopUp;
        #endregion Commands


        #region Properties

        /// <summary>
        /// Resource values read once in the constructor. IBCOMMON names the folder under LOCALPATH,
        /// and in a few paths under FILEPATHNAME, that holds AutoComp.ini, the profile folders and
        /// most trace files. IBWINSERVERINI, IBWINIDRIVEINI and ELMERAIDRIVE are passed as
        /// arguments to ReadUserProfile and WriteUserProfile. SCHDATAFILE is a file name inside
        /// IBCOMMON.
        /// </summary>
        public string IBCOMMON { get; private set; }
        public string IBWINSERVERINI { get; private set; }
        public string IBWINIDRIVEINI { get; private set; }
        public string ELMERAIDRIVE { get; private set; }
        public string SCHDATAFILE { get; private set; }
        /// <summary>
        /// Set from the profile in InitialiseSendReport. It is then used as a folder name under
        /// IBCOMMON in the per-user profile and log paths that this class reads and writes.
        /// </summary>
        public string UserName
        {
            get
            {
                return userName;
            }
            set
            {
                userName = value;
                RaisePropertyChanged("userName");
            }
        }

        /// <summary>
        /// The notification is raised even when the same instance is assigned again. The change
        /// commands clear and refill this one collection instead of replacing it, so anything bound
        /// to it keeps receiving its collection-changed events.
        /// </summary>
        public ObservableCollection<string> SuggestionList
        {
            get { return suggestionList; }
            set
            {
                if (suggestionList != value) { suggestionList = value; }
                RaisePropertyChanged("SuggestionList");
            }
        }

        /// <summary>
        /// May hold several addresses. RunWorkerCompleted splits it on ';' and ',' when it stores
        /// suggestions, and SendReportToServer receives it trimmed as the user_email field. The
        /// indexer checks it with MailAddress, while ValidateInput checks only that it is not
        /// blank.
        /// </summary>
        public string EmailAddress
        {
            get
            {
                return emailAddress;
            }
            set
            {
                emailAddress = value;
                RaisePropertyChanged("EmailAddress");
            }
        }

        /// <summary>
        /// No validation checks this value. It fills the {1} placeholder in the report header, is
        /// written to the profile under ContactNoSendErrRep, and is stored as one whole suggestion
        /// entry after a send.
        /// </summary>
        public string ContactNo
        {
            get
            {
                return contactNo;
            }
            set
            {
                contactNo = value;
                RaisePropertyChanged("ContactNo");
            }
        }

        /// <summary>
        /// When non-empty it is appended to the subject, and after a send it is stored as one whole
        /// suggestion entry. An empty value leaves the subject without a ticket part.
        /// </summary>
        public string TicketNum
        {
            get
            {
                return ticketNum;
            }
            set
            {
                ticketNum = value;
                RaisePropertyChanged("TicketNum");
            }
        }

        /// <summary>
        /// Required only when an e-mail is present. It is appended after the system-details header
        /// as the user's comment and before the log sections.
        /// </summary>
        public string Message
        {
            get
            {
                return message;
            }
            set
            {
                message = value;
                RaisePropertyChanged("Message");
            }
        }

        public bool IsEmailSuggestionOpen
        {
            get
            {
                return isEmailSuggestionOpen;
            }
            set
            {
                isEmailSuggestionOpen = value;
                RaisePropertyChanged("IsEmailSuggestionOpen");
            }
        }

        public bool IsContactOpen
        {
            get
            {
                return isContactOpen;
            }
            set
            {
                isContactOpen = value;
                RaisePropertyChanged("IsContactOpen");
            }
        }

        public bool IsTicketOpen
        {
            get
            {
                return isTicketOpen;
            }
            set
            {
                isTicketOpen = value;
                RaisePropertyChanged("IsTicketOpen");
            }
        }

        public bool CanSendErrorReport
        {
            get
            {
                return canSendErrorReport;
            }
            set
            {
                canSendErrorReport = value;
                RaisePropertyChanged("CanSendErrorReport");
            }
        }

        /// <summary>
        /// Only the message branch of ValidateInput sets this to true, and it is cleared only when
        /// validation fully passes. The e-mail branch does not change it.
        /// </summary>
        public bool MessageError
        {
            get
            {
                return messageError;
            }
            set
            {
                messageError = value;
                RaisePropertyChanged("MessageError");
            }
        }

        /// <summary>
        /// Receives a localized in-progress text when a send starts and one of two fixed English
        /// texts when it ends.
        /// </summary>
        public string StatusMessage
        {
            get
            {
                return statusMessage;
            }
            set
            {
                statusMessage = value;
                RaisePropertyChanged("StatusMessage");
            }
        }

        public bool SendStatus
        {
            get
            {
                return sendStatus;
            }
            set
            {
                sendStatus = value;
                RaisePropertyChanged("SendStatus");
            }
        }
        #endregion Properties

        #region Command Properties
        /// <summary>
        /// Each command property builds its RelayCommand on first read and returns the cached
        /// instance after that, and assigning through the setter replaces it. The handlers below
        /// receive the command parameter as obj, and the change and pick commands turn it into text
        /// with ToString.
        /// </summary>
        public RelayCommand EmailNameChanged { get { if (emailNameChanged == null) emailNameChanged = new RelayCommand(emailNameChangedCommand); return emailNameChanged; } set { emailNameChanged = value; } }
        public RelayCommand AutoListChanged { get { if (autoListChanged == null) autoListChanged = new RelayCommand(AutoListChangedCommand); return autoListChanged; } set { autoListChanged = value; } }
        public RelayCommand ContactNumChanged { get { if (contactNumChanged == null) contactNumChanged = new RelayCommand(ContactNumChangedCommand); return contactNumChanged; } set { contactNumChanged = value; } }
        public RelayCommand ContactChanged { get { if (contactChanged == null) contactChanged = new RelayCommand(ContactChangedCommand); return contactChanged; } set { contactChanged = value; } }
        public RelayCommand TicketNameChanged { get { if (ticketNameChanged == null) ticketNameChanged = new RelayCommand(TicketNameChangedCommand); return ticketNameChanged; } set { ticketNameChanged = value; } }
        public RelayCommand TicketListChanged { get { if (ticketListChanged == null) ticketListChanged = new RelayCommand(TicketListChangedCommand); return ticketListChanged; } set { ticketListChanged = value; } }
        public RelayCommand SendReport { get { if (sendReport == null) sendReport = new RelayCommand(SendReportCommand); return sendReport; } set { sendReport = value; } }
        public RelayCommand EmailNameCommit { get { if (emailNameCommit == null) emailNameCommit = new RelayCommand(EmailNameCommitCommand); return emailNameCommit; } set { emailNameCommit = value; } }
        public RelayCommand ClosePopUp { get { if (closePopUp == null) closePopUp = new RelayCommand(ClosePopUpCommand); return closePopUp; } set { closePopUp = value; } }
        #endregion Command Properties

        #region Constructor
        /// <summary>
        /// LOCALPATH is the base for AutoComp.ini, the profiles and most log files. FILEPATHNAME is
        /// passed to Util and used for a few trace files in DoWork. strPortable becomes the subject
        /// prefix in SendReportCommand.
        /// </summary>
        string strPortable = string.Empty, strPortablePath = string.Empty, LOCALPATH = string.Empty, FILEPATHNAME = string.Empty;
        /// <summary>
        /// Starts at 3, is set to 1 by SetAppliactionDetails and is then replaced by the parsed
        /// "Id" resource, so after construction it holds that resource's number. DoWork checks it
        /// for 1 or 4 to decide whether the schedule data file is attached.
        /// </summary>
        public int IDRIVEAPPLICATION = 3;
        /// <summary>
        /// The steps depend on their order. Resources come before any resource read, the paths
        /// before objUtil, and objUtil and the common folder before InitialiseSendReport reads
        /// profiles and AutoComp.ini. The defaults are set just before InitialiseSendReport, so its
        /// prefilled values replace them.
        /// </summary>
        public ErrorReportViewModel()
        {
            // The resources must be loaded here before any GetResource call below. That call sets
            // the application id to 1, which the resource "Id" then overwrites.
            SetAppliactionDetails();
            IBWINSERVERINI = ResourceDictionary.Resources.GetResource("IBWINSERVERINI");
            IBWINIDRIVEINI = ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
            ELMERAIDRIVE = ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
            IBCOMMON = ResourceDictionary.Resources.GetResource("IBCOMMON");
            // This throws if the "Id" resource is missing or not a number, and the constructor
            // then fails.
            IDRIVEAPPLICATION = Int16.Parse(ResourceDictionary.Resources.GetResource("Id"));
            SCHDATAFILE = ResourceDictionary.Resources.GetResource("schDataFile");

            // The product name is compared with spaces removed and in lower case, so any spacing
            // or casing of that name takes this branch.
            if (Util.ProductName.Trim().Replace(" ", "").ToLowerInvariant().Equals("zonealarmbackup"))
            {
                // In this branch the subject prefix is the product name itself instead of the
                // StrPortable resource.
                strPortable = Util.ProductName;
            }
            else
            {
                strPortable = (ResourceDictionary.Resources.GetResource("StrPortable"));
            }
            strPortablePath = ResourceDictionary.Resources.GetResource("StrPortablePath");
            // Both are cleared before the ref call. A path that the call does not set therefore
            // stays empty and takes the fallback below.
            LOCALPATH = FILEPATHNAME = string.Empty;
            FileReadWrite objFile = new FileReadWrite();
            objFile.GetLocalandAppDataPath(ref LOCALPATH, ref FILEPATHNAME);
            // If no local or app-data path is returned, both fall back to the executable's folder,
            // ending with a separator so that names can be appended directly.
            if (string.IsNullOrEmpty(LOCALPATH))
            {
                LOCALPATH = System.IO.Path.GetDirectoryName(Application.ExecutablePath) + Path.DirectorySeparatorChar;
            }
            if (string.IsNullOrEmpty(FILEPATHNAME))
            {
                FILEPATHNAME = System.IO.Path.GetDirectoryName(Application.ExecutablePath) + Path.DirectorySeparatorChar;
            }
            // Created only after the fallback, so Util receives the two final paths.
            objUtil = new Util(LOCALPATH, FILEPATHNAME);
            // The common folder is created up front because the suggestion file and the trace
            // files are read from and written to it later.
            if (!System.IO.Directory.Exists(LOCALPATH + IBCOMMON + Path.DirectorySeparatorChar))
            {
                System.IO.Directory.CreateDirectory(LOCALPATH + IBCOMMON + Path.DirectorySeparatorChar);
            }

            // Starting state: no suggestions, every popup closed, sending enabled, an empty
            // message and no errors. InitialiseSendReport may then replace the e-mail, contact and
            // ticket values.
            SuggestionList = new ObservableCollection<string>();
            IsEmailSuggestionOpen = false;
            IsContactOpen = false;
            IsTicketOpen = false;
            CanSendErrorReport = true;
            Message = string.Empty;
            MessageError = false;
            SendStatus = false;
            InitialiseSendReport();
            // The handlers are attached once here. SendReportCommand later passes its four-value
            // array through RunWorkerAsync to DoWork.
            bgSendErrorReport = new BackgroundWorker();
            bgSendErrorReport.DoWork += new DoWorkEventHandler(bgSendErrorReport_DoWork);
            bgSendErrorReport.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgSendErrorReport_RunWorkerCompleted);
        }
        #endregion Constructor

        #region Command Implementation
        /// <summary>
        /// Raises CloseAppEvent and leaves closing the dialog to its subscriber. The suggestion
        /// popup flags are not changed here.
        /// </summary>
        private void ClosePopUpCommand(object obj)
        {
            CloseAppEvent.Invoke();
        }

        /// <summary>
        /// Only hides the e-mail popup. EmailAddress keeps its current value and the suggestion
        /// list is not cleared.
        /// </summary>
        private void EmailNameCommitCommand(object obj)
        {
            IsEmailSuggestionOpen = false;
        }

        /// <summary>
        /// The subject gains " [#ticket]" only when a ticket number is given. For example, ticket
        /// 123 gives "&lt;product&gt; Windows error report [#123]".
        /// </summary>
        private void SendReportCommand(object obj)
        {
            try
            {
                string strSubject = string.Empty;
                SendStatus = false;
                // ValidateInput also raises ErrorsChanged and sets HasErrors and MessageError, so
                // the dialog shows its error state before this returns.
                if (!ValidateInput())
                {
                    return;
                }
                if (string.IsNullOrEmpty(TicketNum))
                {
                    strSubject = strPortable + " Windows error report";
                }
                else
                {
                    strSubject = strPortable + " Windows error report" + " [#" + TicketNum + "]";
                }
                // The array is filled on the UI thread, and DoWork takes its e-mail, contact,
                // subject and comment from it. DoWork still reads UserName and EmailAddress
                // directly from the properties.
                object[] myThreadDelegate2 = { EmailAddress, ContactNo, strSubject, Message };
                StatusMessage = LocalizationUtility.GetLocalizationString("MSG_SEND_FEDBK_RPT");
                SendStatus = true;
                // Sending stays disabled until bgSendErrorReport_RunWorkerCompleted turns it back
                // on. This also keeps RunWorkerAsync from being called while the worker is still
                // busy.
                CanSendErrorReport = false;
                // The e-mail and contact number are written to the user's profile before the
                // background send starts. They are therefore kept even if the send later fails.
                objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + Path.DirectorySeparatorChar + UserName + Path.DirectorySeparatorChar, IBWINSERVERINI, ELMERAIDRIVE, "EmailSendErrRep", EmailAddress);
                objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + Path.DirectorySeparatorChar + UserName + Path.DirectorySeparatorChar, IBWINSERVERINI, ELMERAIDRIVE, "ContactNoSendErrRep", ContactNo);
                bgSendErrorReport.RunWorkerAsync(myThreadDelegate2);
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in SendReportCommand " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Filters the stored ticket numbers by the typed prefix and opens the ticket popup if any
        /// match. For example, with "12,130,245" stored, typing "1" lists 12 and 130 and opens the
        /// popup, while typing "13" lists only 130. A null parameter returns before the list is
        /// cleared, so the previous suggestions stay.
        /// </summary>
        private void TicketNameChangedCommand(object obj)
        {
            if (obj == null)
            {
                return;
            }
            string autoCompleteTicket = string.Empty;
            string strTicket = obj.ToString();
            try
            {

                // One shared SuggestionList serves the e-mail, contact and ticket popups. Each
                // change command clears it and refills it for its own field only.
                SuggestionList.Clear();
                // The store is read again on every change. Entries added by RunWorkerCompleted
                // after a send therefore show up without reloading the dialog.
                objUtil.ReadFromIni(LOCALPATH + IBCOMMON + Path.DirectorySeparatorChar, "AutoComp.ini", "SendErrReport", "TicketNo", ref autoCompleteTicket);
                if (!string.IsNullOrEmpty(autoCompleteTicket))
                {
                    // The filter is case-sensitive and prefix-only, so an empty text shows every
                    // stored entry.
                    foreach (string _ticket in autoCompleteTicket.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (_ticket.StartsWith(strTicket))
                        {
                            SuggestionList.Add(_ticket);
                        }
                    }
                    if (SuggestionList.Count > 0)
                    {
                        IsTicketOpen = true;
                    }
                    else
                    {
                        IsTicketOpen = false;
                    }
                }
                else
                {
                    IsTicketOpen = false;
                }
            }
            catch (Exception ex)
            {
                // A failure after the Clear leaves the list empty, while IsTicketOpen keeps its
                // previous value.
                objUtil.Write_Trace("Error in TicketNameChangedCommand " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Copies the picked suggestion into TicketNum and closes the ticket popup. A null pick is
        /// ignored and the popup stays as it was.
        /// </summary>
        private void TicketListChangedCommand(object obj)
        {
            if (obj == null)
            {
                return;
            }
            TicketNum = obj.ToString();
            IsTicketOpen = false;
        }

        /// <summary>
        /// Uses the same prefix filter as the ticket command, but on the ContactNo key and the
        /// contact popup. With "111,122,200" stored, typing "1" lists 111 and 122, and typing "3"
        /// leaves the list empty and closes the popup.
        /// </summary>
        private void ContactNumChangedCommand(object obj)
        {
            if (obj == null)
            {
                return;
            }
            string autoCompleteContactNo = string.Empty;
            string strContact = obj.ToString();
            try
            {

                SuggestionList.Clear();
                objUtil.ReadFromIni(LOCALPATH + IBCOMMON + Path.DirectorySeparatorChar, "AutoComp.ini", "SendErrReport", "ContactNo", ref autoCompleteContactNo);
                if (!string.IsNullOrEmpty(autoCompleteContactNo))
                {
                    foreach (string _contactNo in autoCompleteContactNo.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (_contactNo.StartsWith(strContact))
                        {
                            SuggestionList.Add(_contactNo);
                        }
                    }
                    if (SuggestionList.Count > 0)
                    {
                        IsContactOpen = true;
                    }
                    else
                    {
                        IsContactOpen = false;
                    }
                }
                else
                {
                    IsContactOpen = false;
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in ContactNumChangedCommand " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Copies the picked suggestion into ContactNo and closes the contact popup. A null pick is
        /// ignored.
        /// </summary>
        private void ContactChangedCommand(object obj)
        {
            if (obj == null)
            {
                return;
            }
            ContactNo = obj.ToString();
            IsContactOpen = false;
        }

        /// <summary>
        /// Copies the picked suggestion into EmailAddress and closes the e-mail popup, and a null
        /// pick is ignored. RunWorkerCompleted stores each entered address as a separate entry, so
        /// a pick replaces the whole field with one address.
        /// </summary>
        private void AutoListChangedCommand(object obj)
        {
            if (obj == null)
            {
                return;
            }
            EmailAddress = obj.ToString();
            IsEmailSuggestionOpen = false;
        }

        /// <summary>
        /// Uses the same prefix filter on the EmailId key. For example, with two stored entries
        /// beginning "ann" and "andy", typing "an" lists both and typing "and" lists only the
        /// second. A null parameter leaves the current list and popup untouched.
        /// </summary>
        private void emailNameChangedCommand(object obj)
        {
            if (obj == null)
            {
                return;
            }
            string autoCompleteEmail = string.Empty;
            string strEmail = obj.ToString();

            try
            {
                SuggestionList.Clear();
                objUtil.ReadFromIni(LOCALPATH + IBCOMMON + Path.DirectorySeparatorChar, "AutoComp.ini", "SendErrReport", "EmailId", ref autoCompleteEmail);
                if (!string.IsNullOrEmpty(autoCompleteEmail))
                {

                    foreach (string _email in autoCompleteEmail.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (_email.StartsWith(strEmail))
                        {
                            SuggestionList.Add(_email);
                        }
                    }
                    if (SuggestionList.Count > 0)
                    {
                        IsEmailSuggestionOpen = true;
                    }
                    else
                    {
                        IsEmailSuggestionOpen = false;
                    }
                }
                else
                {
                    IsEmailSuggestionOpen = false;
                }

            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in emailNameChangedCommand " + ex.Message.ToString());
            }
        }
        #endregion Command Implementation

        #region Function
        /// <summary>
        /// To InitialiseSendReport
        /// </summary>
        private void InitialiseSendReport()
        {
            // Prefills the form in three layers. The user name comes first. Next comes an e-mail
            // from the profile or, if there is none, the e-mail and contact number saved at the
            // last send. Last, the first AutoComp.ini entry for each of e-mail, contact and ticket
            // replaces what came before.
            try
            {
                string strVal = string.Empty;
                // The user name read here is used as a folder name in the profile paths below and
                // in SendReportCommand and DoWork. If it is empty, those paths resolve directly
                // under the common folder.
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + Path.DirectorySeparatorChar, IBWINIDRIVEINI, ELMERAIDRIVE, "UserName", ref strVal);
                UserName = strVal;

                objUtil.ReadUserProfile(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar, IBWINIDRIVEINI, ELMERAIDRIVE, "EmailUserName", ref strVal);

                // A profile e-mail only counts if it contains "@". Otherwise the e-mail and
                // contact number saved from the last report are used instead.
                if (!string.IsNullOrEmpty(strVal) && strVal.Contains("@"))
                {
                    EmailAddress = strVal;
                }
                else
                {
                    // strVal is cleared before each of these reads, so an earlier value is not
                    // taken as this read's result if the call leaves its ref argument unchanged.
                    strVal = string.Empty;
                    objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + Path.DirectorySeparatorChar + UserName + Path.DirectorySeparatorChar, IBWINSERVERINI, ELMERAIDRIVE, "EmailSendErrRep", ref strVal);
                    if (!string.IsNullOrEmpty(strVal))
                    {
                        EmailAddress = strVal;
                    }
                    strVal = string.Empty;
                    // The contact number is read from the profile only in this branch. When a
                    // profile e-mail is present, the contact number can only come from
                    // AutoComp.ini below.
                    objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + Path.DirectorySeparatorChar + UserName + Path.DirectorySeparatorChar, IBWINSERVERINI, ELMERAIDRIVE, "ContactNoSendErrRep", ref strVal);
                    if (!string.IsNullOrEmpty(strVal))
                    {
                        ContactNo = strVal;
                    }

                }
                string strAutoComp = string.Empty;
                //Read from INI
                objUtil.ReadFromIni(LOCALPATH + IBCOMMON + Path.DirectorySeparatorChar, "AutoComp.ini", "SendErrReport", "EmailId", ref strAutoComp);
                // The first stored suggestion, if any, replaces whatever was read from the profile
                // above. Later steps therefore take precedence over earlier ones.
                if (!string.IsNullOrEmpty(strAutoComp))
                {
                    // The split with RemoveEmptyEntries can still yield nothing, for example for
                    // ",,". In that case FirstOrDefault gives null and the Count check keeps the
                    // field unchanged.
                    string strAutoCompleteEmailId = Convert.ToString(strAutoComp.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault());
                    if (strAutoComp.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).Count() > 0)
                    {
                        EmailAddress = strAutoCompleteEmailId;
                    }
                }
                strAutoComp = string.Empty;
                //Read from INI
                objUtil.ReadFromIni(LOCALPATH + IBCOMMON + Path.DirectorySeparatorChar, "AutoComp.ini", "SendErrReport", "ContactNo", ref strAutoComp);
                if (!string.IsNullOrEmpty(strAutoComp))
                {
                    // For stored contacts "111,222" this gives "111", the first entry. For a list
                    // built by RunWorkerCompleted that is the earliest one added, since new
                    // entries are appended at the end.
                    string strAutoCompleteContactNo = Convert.ToString(strAutoComp.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault());
                    if (strAutoComp.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).Count() > 0)
                    {
                        ContactNo = strAutoCompleteContactNo;
                    }
                }
                strAutoComp = string.Empty;
                //Read from INI
                objUtil.ReadFromIni(LOCALPATH + IBCOMMON + Path.DirectorySeparatorChar, "AutoComp.ini", "SendErrReport", "TicketNo", ref strAutoComp);
                if (!string.IsNullOrEmpty(strAutoComp))
                {
                    // Tickets follow the same rule. A stored ticket is therefore prefilled into
                    // TicketNum and goes into the subject unless the user clears it.
                    string strAutoCompleteTicket = Convert.ToString(strAutoComp.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault());
                    if (strAutoComp.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).Count() > 0)
                    {
                        TicketNum = strAutoCompleteTicket;
                    }
                }
            }
            catch (Exception ex)
            {
                // Fields set before the failure keep their values, and the others keep the
                // defaults set in the constructor.
                objUtil.Write_Trace("Error in SendErrorReport.SendErrorReport_Load: " + ex.Message);
            }
        }

        /// <summary>
        /// This runs on the UI thread after DoWork. The suggestion lists are updated whether or not
        /// the send succeeded, and the bSuccess result that DoWork set only picks the status text.
        /// </summary>
        private void bgSendErrorReport_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                string strAutoComp = string.Empty;
                objUtil.ReadFromIni(LOCALPATH + IBCOMMON + Path.DirectorySeparatorChar, "AutoComp.ini", "SendErrReport", "EmailId", ref strAutoComp);
                List<string> lstEmail = new List<string>(strAutoComp.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries));
                // Semicolons are turned into commas first, so an address list typed with either
                // separator is stored as separate suggestion entries. An entry is appended only if
                // the same text is not already in the stored list.
                foreach (string _emailId in EmailAddress.Replace(';', ',').Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (!lstEmail.Contains(_emailId))
                    {
                        // For example, a stored list "p" and an entered "p;q" give "p,q" after
                        // this loop. Entering "q" again on a later send adds nothing.
                        strAutoComp = strAutoComp + "," + _emailId;
                    }
                }
                // Trim(',') removes the leading comma left when the stored list was empty. For
                // example, "" + "," + "a@b" becomes ",a@b", which is written as "a@b".
                objUtil.WriteIntoIni(LOCALPATH + IBCOMMON + Path.DirectorySeparatorChar, "AutoComp.ini", "SendErrReport", "EmailId", strAutoComp.Trim(','));
                strAutoComp = string.Empty;
                objUtil.ReadFromIni(LOCALPATH + IBCOMMON + Path.DirectorySeparatorChar, "AutoComp.ini", "SendErrReport", "ContactNo", ref strAutoComp);
                // The name lstEmail is reused here for the contact list and below for the ticket
                // list.
                lstEmail = new List<string>(strAutoComp.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries));
                // Unlike the e-mail list, the contact number and ticket number are each stored as
                // one whole value, and the file is written only when that value is new.
                if (!lstEmail.Contains(ContactNo))
                {
                    strAutoComp = strAutoComp + "," + ContactNo;
                    objUtil.WriteIntoIni(LOCALPATH + IBCOMMON + Path.DirectorySeparatorChar, "AutoComp.ini", "SendErrReport", "ContactNo", strAutoComp.Trim(','));
                }
                strAutoComp = string.Empty;
                objUtil.ReadFromIni(LOCALPATH + IBCOMMON + Path.DirectorySeparatorChar, "AutoComp.ini", "SendErrReport", "TicketNo", ref strAutoComp);
                lstEmail = new List<string>(strAutoComp.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries));
                if (!lstEmail.Contains(TicketNum))
                {
                    // An empty TicketNum is never found in the list because RemoveEmptyEntries
                    // drops empty entries, so a bare comma is appended and Trim(',') removes it
                    // again. For example, a stored "12" is written back as "12".
                    strAutoComp = strAutoComp + "," + TicketNum;
                    objUtil.WriteIntoIni(LOCALPATH + IBCOMMON + Path.DirectorySeparatorChar, "AutoComp.ini", "SendErrReport", "TicketNo", strAutoComp.Trim(','));
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in SendErrorReport.bgSendErrorReport_RunWorkerCompleted: " + ex.Message.ToString());
            }
            // These lines run after the try/catch, so sending is enabled again and a result is
            // shown even when the suggestion update threw.
            CanSendErrorReport = true;
            SendStatus = true;
            if (bSuccess)
            {
                // Both result texts are fixed English strings, whereas the in-progress text came
                // from LocalizationUtility.
                StatusMessage = " Feedback sent successfully.    ";
            }
            else
            {
                StatusMessage = " Unable to send feedback, Try again.";
            }
        }

        /// <summary>
        /// Builds the report header one line at a time: product and version, operating system, .NET
        /// version, browser version, computer name, profile, proxy use, user name, quota and used
        /// space. It ends with the e-mail and phone lines and a blank line before the user's
        /// comment. Each line ends in "\n".
        /// </summary>
        private string GetSystemSettings()
        {
            string IEVersion = string.Empty, operatSys = string.Empty, OpeArc = string.Empty, osver = string.Empty, str = string.Empty;
            string totquo = string.Empty, spaceUsed = string.Empty, strSubAcc = string.Empty, strApplicationVersion = string.Empty;
            string strProfileName = string.Empty;
            object regValue = null;
            try
            {
                strApplicationVersion = Util.GetAppVersion();
                // The machine-wide key is tried first, and the per-user key only when the first
                // gives no value. If neither has a value, the browser line shows an empty version.
                regValue = Util.ReadFromRegistry("HKEY_LOCAL_MACHINE", "SOFTWARE\\Microsoft\\Internet Explorer", "Version");
                if (regValue != null)
                {
                    IEVersion = regValue.ToString();
                }
                else
                {
                    regValue = Util.ReadFromRegistry("HKEY_CURRENT_USER", "SOFTWARE\\Microsoft\\Internet Explorer", "Version");
                    if (regValue != null)
                    {
                        IEVersion = regValue.ToString();
                    }
                }
                operatSys = Util.GetOperatingSystem();
                // For example, an architecture value of 64 gives "64 Bit".
                OpeArc = Convert.ToString(Util.getOSArchitecture()).Trim() + " Bit";
                osver = Environment.OSVersion.Version.ToString().Trim();

                // TQUOTA, USPACEBYTES and SUBACC all come from the per-user profile under the
                // user's folder. FormatSize turns the first two into text below.
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + Path.DirectorySeparatorChar + UserName + Path.DirectorySeparatorChar, IBWINSERVERINI, ELMERAIDRIVE, "TQUOTA", ref totquo);
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + Path.DirectorySeparatorChar + UserName + Path.DirectorySeparatorChar, IBWINSERVERINI, ELMERAIDRIVE, "USPACEBYTES", ref spaceUsed);
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + Path.DirectorySeparatorChar + UserName + Path.DirectorySeparatorChar, IBWINSERVERINI, ELMERAIDRIVE, "SUBACC", ref strSubAcc);
                if (string.IsNullOrEmpty(totquo))
                {
                    totquo = "0";
                }
                // A missing quota or used-space value is treated as 0 bytes. A value that is not a
                // number throws and ends the whole method with an empty string.
                totquo = Util.FormatSize(Convert.ToInt64(totquo));
                if (string.IsNullOrEmpty(spaceUsed))
                {
                    spaceUsed = "0";
                }
                spaceUsed = Util.FormatSize(Convert.ToInt64(spaceUsed));
                str = "<<< Feedback from " + Util.ProductName + " - version: " + strApplicationVersion + ">>>\n";
                str = str + "Operating system:  " + operatSys + " " + OpeArc + " - version: " + osver + "\n";
                try
                {
                    // A failure reading the .NET version drops only this line, and the rest of the
                    // header is still built.
                    str = str + ".Net version Installed:  " + Util.GeDotNetVersion() + "\n";
                }
                catch
                { }
                str = str + "Browser: Internet Explorer version  " + IEVersion + "\n";
                // The computer name is looked up through objUtil, with the user name passed in.
                str = str + "Computer Name: " + objUtil.GetCompName(UserName) + "\n";
                // The profile name is resolved in order: current user, then current profile name,
                // then the Windows user name.
                strProfileName = Util.CurrentUser(LOCALPATH);
                if (string.IsNullOrEmpty(strProfileName))
                {
                    strProfileName = Util.GetCurrentProfilename();
                    if (string.IsNullOrEmpty(strProfileName))
                    {
                        strProfileName = Environment.UserName; //Fall back to the Windows user name.
                    }
                }
                // Proxy use is reported as "Yes" or "No" from GetProxyStatus.
                string strProx = objUtil.GetProxyStatus() ? "Yes" : "No";
                str = str + "Profile Name: " + strProfileName + "\n";
                str = str + "Proxy server: " + strProx + "\n";
                // "[D]" marks dedup users, or any user when the dedup server flag is set.
                if (UtilDedup.Instance.IsDedupServerUser(UserName) || UtilDedup.Instance.IsDedupServer)
                {
                    // The user line is labelled with the product name, as in "<product> Username:
                    // <name>", and this branch appends "[D]".
                    str = str + string.Format("{0} Username", Util.ProductName) + ": " + UserName + "[D]\n";
                }
                else
                {

                    str = str + string.Format("{0} Username", Util.ProductName) + ": " + UserName + "\n";
                }
                // Total quota is left out for sub-accounts, meaning when the stored flag is "true"
                // in any letter case.
                if (strSubAcc.ToLowerInvariant() != "true")
                {
                    str = str + "Total Quota: " + totquo + "\n";
                }
                str = str + "Used space: " + spaceUsed + "\n";
                str = str + "E-mail address: {0}\n";
                str = str + "Contact phone number: {1}\n";
                str = str + "Technical issues/comments/suggestions:\n\n";
                return str;
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in SendErrorReport.GetSystemSettings: " + ex.Message);
                return string.Empty;
            }

        }

        /// <summary>
        /// Runs on a worker thread. It starts from the formatted header and the user's comment,
        /// then appends a titled section for each log file that exists, followed by the sync
        /// status, the locale details and the release date, and posts the result. Only the return
        /// value of SendReportToServer can set bSuccess to true.
        /// </summary>
        private void bgSendErrorReport_DoWork(object sender, DoWorkEventArgs e)
        {
            // bSuccess is reset before any work, so an exception anywhere below leaves it false
            // and the completed handler reports a failure.
            bSuccess = false;
            string strMessage = string.Empty, strRegSettings = string.Empty, strSubject = string.Empty;
            string strComment = string.Empty, strFrom = string.Empty, strTo = string.Empty, strSessionFile = string.Empty, strSerVers = string.Empty;
            try
            {
                // The argument array is built in SendReportCommand in the order e-mail, contact
                // number, subject, message. The casts below rely on that order, so the two places
                // must change together.
                object[] parameters = (object[])e.Argument;
                // A null objUtil is replaced here so that the profile and log reads below have an
                // instance.
                if (objUtil == null)
                {
                    objUtil = new Util(LOCALPATH, FILEPATHNAME);
                }
                strFrom = (string)parameters[0];
                strTo = (string)parameters[1];
                strSubject = (string)parameters[2];
                strComment = (string)parameters[3];
                // GetSystemSettings leaves "{0}" and "{1}" placeholders in its text, and this
                // Format call fills them with the sender's e-mail and contact number. If
                // GetSystemSettings fails it returns an empty string, so the report then carries
                // only the user's comment and the log sections.
                strMessage = Convert.ToString(string.Format((GetSystemSettings()), strFrom, strTo)) + "\n" + strComment;
                // The session file's own path is stored in the profile. When nothing is stored,
                // File.Exists returns false for the empty path and the section is skipped.
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + Path.DirectorySeparatorChar, IBWINIDRIVEINI, ELMERAIDRIVE, "SessionFile", ref strSessionFile);
                if (File.Exists(strSessionFile))
                {
                    strMessage += string.Format("\n\n----------{0}LogFile----------------", Util.ProductName);
                    // Each log is read through ReadLogFile with the arguments '\n', 20480 and 1 or
                    // 2. Which of these a file gets is kept per file below.
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(strSessionFile, '\n', 20480, 2);
                }
                // Each section below has the same shape: if the file exists, a dashed title line
                // is appended, followed by the text that ReadLogFile returns. A missing file adds
                // nothing.
                if (File.Exists(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "TraceFile.txt"))
                {
                    strMessage += string.Format("\n\n----------{0}TraceFile1--------------", Util.ProductName);
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "TraceFile.txt", '\n', 20480, 2);
                }
                // The trimmed current profile name is used as a subfolder here. This trace is
                // therefore per profile, while the one above sits directly in the common folder.
                if (File.Exists(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + Util.GetCurrentProfilename().Trim() + Path.DirectorySeparatorChar + "TraceFile.txt"))
                {
                    strMessage += string.Format("\n\n----------{0}TraceFile2--------------", Util.ProductName);
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + Util.GetCurrentProfilename().Trim() + Path.DirectorySeparatorChar + "TraceFile.txt", '\n', 20480, 2);
                }
                if (File.Exists(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "Remote_Trace.txt"))
                {
                    strMessage += string.Format("\n\n----------RemoteTraceFile--------------", Util.ProductName);                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "Remote_Trace.txt", '\n', 20480, 2);
                }
                if (File.Exists(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + SCHDATAFILE))
                {
                    // The schedule data file is attached in full, and only when the application id
                    // is 1 or 4.
                    if (IDRIVEAPPLICATION == 1 || IDRIVEAPPLICATION == 4)
                    {
                        strMessage += "\n\n----------ScheduleDataFile--------------";
                        // This file is read whole with ReadAllText instead of going through
                        // ReadLogFile.
                        strMessage = strMessage + "\n" + System.IO.File.ReadAllText(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + SCHDATAFILE);
                    }
                }
                if (File.Exists(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "VSSTraceFile.txt"))
                {
                    strMessage += "\n\n----------Open file Backup Trace--------------";
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "VSSTraceFile.txt", '\n', 20480, 1);
                }
                if (File.Exists(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "TraceLdb.txt"))
                {
                    strMessage += "\n\n----------Listing Trace--------------";
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "TraceLdb.txt", '\n', 20480, 1);
                }
                // This path has no separator between LOCALPATH and the common folder, unlike most
                // paths in this method. LOCALPATH already ends in a separator when it takes the
                // fallback from the constructor.
                if (File.Exists(LOCALPATH + IBCOMMON + Path.DirectorySeparatorChar + ResourceDictionary.Resources.GetResource("ServiceTraceFileName")))
                {
                    strMessage += "\n\n----------Service Trace--------------";
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(LOCALPATH + IBCOMMON + Path.DirectorySeparatorChar + ResourceDictionary.Resources.GetResource("ServiceTraceFileName"), '\n', 20480, 1);
                }

                //syncset
                if (File.Exists(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + UserName + Path.DirectorySeparatorChar + "Log" + Path.DirectorySeparatorChar + "log.txt"))
                {
                    strMessage += "\n\n----------Sync - Log--------------";
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + UserName + Path.DirectorySeparatorChar + "Log" + Path.DirectorySeparatorChar + "log.txt", '\n', 20480, 2);
                }
                if (File.Exists(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + UserName + Path.DirectorySeparatorChar + "Log" + Path.DirectorySeparatorChar + "AutoSync_Log.txt"))
                {
                    strMessage += "\n\n----------Sync - AutoSync Log--------------";
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + UserName + Path.DirectorySeparatorChar + "Log" + Path.DirectorySeparatorChar + "AutoSync_Log.txt", '\n', 20480, 2);
                }
                if (File.Exists(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + UserName + Path.DirectorySeparatorChar + "Log" + Path.DirectorySeparatorChar + "TrayTrace.txt"))
                {
                    strMessage += "\n\n----------Sync - Tray Trace--------------";
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + UserName + Path.DirectorySeparatorChar + "Log" + Path.DirectorySeparatorChar + "TrayTrace.txt", '\n', 20480, 1);
                }
                if (File.Exists(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + UserName + Path.DirectorySeparatorChar + "Log" + Path.DirectorySeparatorChar + "WinEvtSeqLog.txt"))
                {
                    strMessage += "\n\n----------Sync - WinEvtSeqLog--------------";
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + UserName + Path.DirectorySeparatorChar + "Log" + Path.DirectorySeparatorChar + "WinEvtSeqLog.txt", '\n', 20480, 2);
                }
                if (File.Exists(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + UserName + Path.DirectorySeparatorChar + "Log" + Path.DirectorySeparatorChar + "EventsSequenceLog.txt"))
                {
                    strMessage += "\n\n----------Sync - EventsSequenceLog--------------";
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + UserName + Path.DirectorySeparatorChar + "Log" + Path.DirectorySeparatorChar + "EventsSequenceLog.txt", '\n', 20480, 2);
                }
                if (File.Exists(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + UserName + Path.DirectorySeparatorChar + "Log" + Path.DirectorySeparatorChar + "HttpConnection_Log.txt"))
                {
                    strMessage += "\n\n----------Sync - HttpConnection_Log--------------";
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + UserName + Path.DirectorySeparatorChar + "Log" + Path.DirectorySeparatorChar + "HttpConnection_Log.txt", '\n', 20480, 2);
                }


                if (File.Exists(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "clusterMailTrace.txt"))
                {
                    strMessage += "\n\n----------Cluster Mail Trace--------------";
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "clusterMailTrace.txt", '\n', 20480, 2);
                }

                string strIsEnabled = string.Empty;
                // This read passes "Sync" where the other profile reads pass ELMERAIDRIVE.
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + Path.DirectorySeparatorChar + UserName + Path.DirectorySeparatorChar, IBWINSERVERINI, "Sync", "SyncEnabled", ref strIsEnabled);
                // Sync is reported as enabled only for the exact value "1". Anything else,
                // including a missing value, reads as disabled.
                if (strIsEnabled == "1")
                {
                    strSerVers = "\n\nSync Status: Enabled\n";
                }
                else
                {
                    strSerVers = "\n\nSync Status: Disabled\n";
                }

                // The sync status line is appended whether or not any sync log was found.
                strMessage += strSerVers;

                if (File.Exists(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "ExchangeVSS_Trace.txt"))
                {
                    strMessage += "\n\n----------ExchangeVSSTrace--------------";
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "ExchangeVSS_Trace.txt", '\n', 20480, 1);
                }

                if (File.Exists(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "ExchBackupTrace.txt"))
                {
                    strMessage += "\n\n----------ExchangeVSSTrace--------------";
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "ExchBackupTrace.txt", '\n', 20480, 1);
                }

                if (File.Exists(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "SQLBackupTraceFile.txt"))
                {
                    strMessage += "\n\n----------SQLBackupTraceFile--------------";
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "SQLBackupTraceFile.txt", '\n', 20480, 1);
                }

                if (File.Exists(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "SQLtrace.txt"))
                {
                    strMessage += "\n\n----------SQLTraceFile--------------";
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "SQLtrace.txt", '\n', 20480, 1);
                }

                if (File.Exists(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "SQLErrorBackupFile.txt"))
                {
                    strMessage += "\n\n----------SQLBackupErrorFile--------------";
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "SQLErrorBackupFile.txt", '\n', 20480, 1);
                }

                if (File.Exists(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "IBOracle" + Path.DirectorySeparatorChar + "LOGS" + Path.DirectorySeparatorChar + "backup_log.txt"))
                {
                    strMessage += "\n\n----------OracleBackupLog--------------";
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "IBOracle" + Path.DirectorySeparatorChar + "LOGS" + Path.DirectorySeparatorChar + "backup_log.txt", '\n', 20480, 1);
                }

                if (File.Exists(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "Hypervbkptrace.txt"))
                {
                    strMessage += "\n\n----------HyperVTrace1--------------";
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "Hypervbkptrace.txt", '\n', 20480, 1);
                }

                if (File.Exists(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "hypervbkp.txt"))
                {
                    strMessage += "\n\n----------HyperVTrace2--------------";
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "hypervbkp.txt", '\n', 20480, 1);
                }

                if (File.Exists(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "sysbkptracefile.txt"))
                {
                    strMessage += "\n\n----------SystemStateBackupTrace--------------";
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "sysbkptracefile.txt", '\n', 20480, 1);
                }

                // This path and several below start from FILEPATHNAME instead of LOCALPATH, and
                // the two can differ when GetLocalandAppDataPath returns different folders.
                if (File.Exists(FILEPATHNAME + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "IBShpTrace.txt"))
                {
                    strMessage += "\n\n----------SystemStateBackupTrace--------------";
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(FILEPATHNAME + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "IBShpTrace.txt", '\n', 20480, 1);
                }

                if (File.Exists(FILEPATHNAME + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "DiskImageTrace.txt"))
                {
                    strMessage += "\n\n----------DiskImageTrace--------------";
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(FILEPATHNAME + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "DiskImageTrace.txt", '\n', 20480, 1);
                }

                if (File.Exists(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "Disk_trace.txt"))
                {
                    strMessage += "\n\n----------DiskTrace--------------";
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "Disk_trace.txt", '\n', 20480, 1);
                }

                if (File.Exists(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "DiskImageRstCmds.txt"))
                {
                    strMessage += "\n\n----------DiskRestoreCommandsTrace--------------";
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "DiskImageRstCmds.txt", '\n', 20480, 1);
                }
                if (File.Exists(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "IDoffice365trace.txt"))
                {
                    strMessage += "\n\n----------Office365Trace--------------";
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "IDoffice365trace.txt", '\n', 20480, 1);
                }
                if (File.Exists(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "IBORACLE" + Path.DirectorySeparatorChar + "LOGS" + Path.DirectorySeparatorChar + "backup_log.txt"))
                {
                    strMessage += "\n\n----------OracleTrace--------------";
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(LOCALPATH + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "IBORACLE" + Path.DirectorySeparatorChar + "LOGS" + Path.DirectorySeparatorChar + "backup_log.txt", '\n', 20480, 1);
                }
                // These four traces are looked for in the "bin" and "bin 6.5" subfolders of the
                // application's startup folder, not under the common folder.
                if (File.Exists(Application.StartupPath + Path.DirectorySeparatorChar + "bin" + Path.DirectorySeparatorChar + "vmwarebkptrace.txt"))
                {
                    strMessage += "\n\n----------VMwareBackupTrace--------------";
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(Application.StartupPath + Path.DirectorySeparatorChar + "bin" + Path.DirectorySeparatorChar + "vmwarebkptrace.txt", '\n', 20480, 1);
                }
                if (File.Exists(Application.StartupPath + Path.DirectorySeparatorChar + "bin 6.5" + Path.DirectorySeparatorChar + "vmwarebkptrace6.5.txt"))
                {
                    strMessage += "\n\n----------VMware6.5BackupTrace--------------";
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(Application.StartupPath + Path.DirectorySeparatorChar + "bin 6.5" + Path.DirectorySeparatorChar + "vmwarebkptrace6.5.txt", '\n', 20480, 1);
                }
                if (File.Exists(Application.StartupPath + Path.DirectorySeparatorChar + "bin" + Path.DirectorySeparatorChar + "vmwrestoretrace.txt"))
                {
                    strMessage += "\n\n----------VMwareRestoreTrace--------------";
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(Application.StartupPath + Path.DirectorySeparatorChar + "bin" + Path.DirectorySeparatorChar + "vmwrestoretrace.txt", '\n', 20480, 1);
                }
                if (File.Exists(Application.StartupPath + Path.DirectorySeparatorChar + "bin 6.5" + Path.DirectorySeparatorChar + "vmwrestoretrace6.5.txt"))
                {
                    strMessage += "\n\n----------VMware6.5RestoreTrace--------------";
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(Application.StartupPath + Path.DirectorySeparatorChar + "bin 6.5" + Path.DirectorySeparatorChar + "vmwrestoretrace6.5.txt", '\n', 20480, 1);
                }
                if (File.Exists(FILEPATHNAME + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "VSS_exchangetrace.txt"))
                {
                    strMessage += "\n\n----------VSS_ExchangeTrace--------------";
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(FILEPATHNAME + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "VSS_exchangetrace.txt", '\n', 20480, 1);
                }

                if (File.Exists(FILEPATHNAME + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "VSS_exchangeerrortrace.txt"))
                {
                    strMessage += "\n\n----------VSS_ExchangeErrorTrace--------------";
                    strMessage = strMessage + "\n" + objUtil.ReadLogFile(FILEPATHNAME + Path.DirectorySeparatorChar + IBCOMMON + Path.DirectorySeparatorChar + "VSS_exchangeerrortrace.txt", '\n', 20480, 1);
                }
                /*End of Individual Module Logs*/

                strMessage += "\nStandards and format details:";
                //Pass sinfo Type as regional
                strRegSettings = GetSystemRegionalInfo("Regional");

                //Save regional info in strRegSettings, if its not empty
                if (!string.IsNullOrEmpty(strRegSettings.Trim()))
                {
                    strMessage = strMessage + "\n" + strRegSettings;
                }

                //Language for non-Unicode programs
                strMessage += "\n\nLanguage for non-Unicode programs:";

                //Get sinfo type as code page
                strRegSettings = GetSystemRegionalInfo("CodePage");

                //Save codepage info in strRegSettings, if its not empty
                if (!string.IsNullOrEmpty(strRegSettings.Trim()))
                {
                    strMessage = strMessage + "\n" + strRegSettings;
                }

                //Append the release date with empty lines
                strMessage = strMessage + "\n\n\nRelease Date : " + Util.GetReleaseDate();


                //Call SendReportToServer
                bSuccess = SendReportToServer("support@vendor.example", EmailAddress.Trim(), strSubject, strMessage);
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in SendErrorReport.bgSendErrorReport_DoWork: " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Encodes the recipient, subject, content and sender as a form body, picks the server by
        /// application id and posts to the notify path. It returns the post result, or false if
        /// anything throws.
        /// </summary>
        private bool SendReportToServer(string strToEmailId, string strFromEmailId, string strSubject, string strContent)
        {
            string strParam = string.Empty, strResponse = string.Empty, serName = string.Empty;
            string strNotify = "/cgi-bin/Notify_unicode?";
            // The id is read here as text, separately from IDRIVEAPPLICATION, and compared exactly
            // with "1".
            string strAppId = ResourceDictionary.Resources.GetResource("Id");
            try
            {
                // Semicolon-separated recipients are turned into commas before encoding. Every
                // field is URL-encoded because the body is sent as form data.
                strToEmailId = strToEmailId.Replace(";", ",");
                // For example, "a;b" becomes "a,b" and is encoded as "a%2cb", and spaces in the
                // subject or content become "+".
                strParam = "EMAIL=" + HttpUtility.UrlEncode(strToEmailId);
                strParam += "&SUBJECT=" + HttpUtility.UrlEncode(strSubject);
                strParam += "&CONTENT=" + HttpUtility.UrlEncode(strContent);
                strParam += "&user_email=" + HttpUtility.UrlEncode(strFromEmailId);
                // For application id "1", the server comes from resources and the endpoint gets
                // the "/sc" prefix. Every other id posts to the fixed host.
                if (strAppId == "1")
                {
                    // With the prefix, the path becomes "/sc/cgi-bin/Notify_unicode?".
                    serName = ResourceDictionary.Resources.GetResource("ServerName");
                    strNotify = "/sc" + strNotify;
                }
                else
                {
                    serName = "webdav.vendor.example";
                }
                // HttpConnect gets LOCALPATH for both of its path arguments.
                HttpConnect objHttpConnect = new HttpConnect(LOCALPATH, LOCALPATH);
                // The server's reply is received into strResponse, but only the boolean result
                // decides success.
                bool result = objHttpConnect.ExecutePost(serName, strNotify, strParam, false, "POST", out strResponse, "application/x-www-form-urlencoded");
                if (result == true)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in SendErrorReport.SendEmail: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns lines in this layout: "Locale ID: &lt;id&gt;", "Country: &lt;name&gt;
        /// (&lt;abbrev&gt;)", "Language: &lt;name&gt;", "Decimal: &lt;sep&gt;", "Thousands:
        /// &lt;sep&gt;", "Time Format: &lt;fmt&gt;", "Short Date: &lt;fmt&gt;", and the last has no
        /// trailing newline. A field whose call fails is left out.
        /// </summary>
        private string GetSystemRegionalInfo(string sInfoType)
        {
            try
            {
                UInt16 myId = 0;
                string strLocRetVal = string.Empty;
                // The code-page section reads the system default language ID, while the regional
                // section reads the user's locale. The same eight fields are therefore reported
                // against two different locales.
                if (sInfoType.ToLowerInvariant() == "CodePage".ToLowerInvariant())
                {
                    //Use system default language
                    myId = GetSystemDefaultLangID();

                }
                else
                {
                    //Use user's locale
                    myId = GetUserDefaultLCID();
                }
                // The same 256-character buffer is reused for every field. Only the first
                // resultLength - 1 characters of each call are read, so text left from an earlier,
                // longer value is never picked up.
                var wnd = new StringBuilder(256);
                // The buffer capacity of 256 is passed as cchData. A longer value makes the call
                // fail and return 0, so that field is dropped.
                int resultLength = GetLocaleInfo(myId, LOCALE_ILANGUAGE, wnd, wnd.Capacity);
                if (resultLength > 0)
                {
                    // GetLocaleInfo counts the terminating null in its return value, so the last
                    // character is dropped. For example, a return of 5 for a four-character value
                    // keeps characters 0 to 3.
                    strLocRetVal = strLocRetVal + "Locale ID: " + wnd.ToString().Substring(0, resultLength - 1) + "\n";
                }
                resultLength = GetLocaleInfo(myId, LOCALE_SCOUNTRY, wnd, wnd.Capacity);
                if (resultLength > 0)
                {
                    // The country and its abbreviation share a line: two spaces follow the
                    // country, then the abbreviation in parentheses and the newline. If only the
                    // abbreviation call succeeds, the line starts with "(".
                    strLocRetVal = strLocRetVal + "Country: " + wnd.ToString().Substring(0, resultLength - 1) + "  ";
                }
                resultLength = GetLocaleInfo(myId, LOCALE_SABBREVCTRYNAME, wnd, wnd.Capacity);
                if (resultLength > 0)
                {
                    strLocRetVal = strLocRetVal + "(" + wnd.ToString().Substring(0, resultLength - 1) + ")\n";
                }
                resultLength = GetLocaleInfo(myId, LOCALE_SLANGUAGE, wnd, wnd.Capacity);
                if (resultLength > 0)
                {
                    strLocRetVal = strLocRetVal + "Language: " + wnd.ToString().Substring(0, resultLength - 1) + "\n";
                }
                resultLength = GetLocaleInfo(myId, LOCALE_SDECIMAL, wnd, wnd.Capacity);
                if (resultLength > 0)
                {
                    strLocRetVal = strLocRetVal + "Decimal: " + wnd.ToString().Substring(0, resultLength - 1) + "\n";
                }
                resultLength = GetLocaleInfo(myId, LOCALE_STHOUSAND, wnd, wnd.Capacity);
                if (resultLength > 0)
                {
                    strLocRetVal = strLocRetVal + "Thousands: " + wnd.ToString().Substring(0, resultLength - 1) + "\n";
                }
                resultLength = GetLocaleInfo(myId, LOCALE_STIMEFORMAT, wnd, wnd.Capacity);
                if (resultLength > 0)
                {
                    strLocRetVal = strLocRetVal + "Time Format: " + wnd.ToString().Substring(0, resultLength - 1) + "\n";
                }
                resultLength = GetLocaleInfo(myId, LOCALE_SSHORTDATE, wnd, wnd.Capacity);
                if (resultLength > 0)
                {
                    strLocRetVal = strLocRetVal + "Short Date: " + wnd.ToString().Substring(0, resultLength - 1);
                }
                return strLocRetVal;
            }
            catch (Exception ex)
            {
                // An empty result makes DoWork skip the section body, because it tests the trimmed
                // value first.
                objUtil.Write_Trace("Error in SendErrorReport.GetSystemRegionalInfo: " + ex.Message);
                return string.Empty;
            }

        }
        /// <summary>
        /// To set the Application details
        /// </summary>
        private void SetAppliactionDetails()
        {
            IDRIVEAPPLICATION = 1;
            ResourceDictionary.Resources.LoadResources(IDRIVEAPPLICATION);
        }
        #endregion Functions

        #region IData Error Info
        /// <summary>
        /// A plain auto-property with no change notification. Only ValidateInput sets it, and
        /// GetErrors reads it.
        /// </summary>
        public bool HasErrors { get; set; }
        /// <summary>
        /// Only "EmailAddress" is checked. Any other column name, and any address that MailAddress
        /// accepts, gives the empty string, which means no error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = string.Empty;
                if (columnName == "EmailAddress")
                {
                    // MailAddress parsing decides validity. A null or empty address makes its
                    // constructor throw, so it counts as invalid.
                    if (!IsValidEmail(EmailAddress))
                        return "Please enter a valid email.";
                }
                return result;
            }
        }
        private bool IsValidMessage()
        {
            // IsUpdateSource is never set in the code shown here, so this returns false.
            if (!IsUpdateSource)
                return false;
            if (string.IsNullOrEmpty(EmailAddress) && !string.IsNullOrEmpty(Message))
                return true;
            return false;
        }

        private bool IsUpdateSource;


        /// <summary>
        /// Get-only and given no value in the constructor, so it stays null. IDataErrorInfo takes
        /// null as no object-level error.
        /// </summary>
        public string Error { get; }
        #endregion
        #region Events
        /// <summary>
        /// Raised only by ValidateInput, with the property name "EmailAddress" or "Message". The
        /// null-conditional call means nothing is raised when there is no subscriber.
        /// </summary>
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// Delegate for CloseAppEvent, which ClosePopUpCommand raises with no arguments.
        /// </summary>
        public delegate void CloseApp();
        public event CloseApp CloseAppEvent;
        #endregion
        #region Validation

        /// <summary>
        /// Is Valid Email
        /// </summary>
        /// <param name="email">Email-ID</param>
        /// <returns>True if valid</returns>
        private bool IsValidEmail(string email)
        {
            try
            {
                // The parsed object is discarded, and only whether the constructor throws matters.
                // For example, "user@host" parses, while "user" throws a FormatException.
                var addr = new MailAddress(email);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        #endregion
        #region IData Error info Method
        public IEnumerable GetErrors(string propertyName)
        {
            // The same fixed e-mail error is returned for any named property while HasErrors is
            // set.
            if (string.IsNullOrEmpty(propertyName) || !HasErrors)
                return null;
            // A new one-item list is returned on each call.
            return new List<string> { "Enter Valid EmailAddress" };
        }
        #endregion
        #region DataErrorInfo
        /// <summary>
        /// To validate input and message
        /// </summary>
        /// <returns>Flag-return true or false based on input and message</returns>
        public bool ValidateInput()
        {
            // The e-mail check comes first. When the address is blank, only the e-mail error is
            // raised and the message is not checked.
            if (ValidateLogin())
            {
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs("EmailAddress"));
                HasErrors = true;
            }
            else if (ValidateMessage())
            {
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs("Message"));
                MessageError = true;
                HasErrors = true;
            }
            else
            {
                MessageError = false;
                HasErrors = false;
                return true;
            }
            // Both error branches end here. This method tests only whether the address is blank,
            // and its format is checked by the indexer, so a non-blank address that MailAddress
            // rejects still lets this return true.
            return false;
        }

        /// <summary>
        /// To Validate Message
        /// </summary>
        /// <returns>Flag-return true or false based on message</returns>
        private bool ValidateMessage()
        {
            // A blank address is reported by ValidateLogin, so this check only flags an empty
            // message when an address is present.
            if (string.IsNullOrEmpty(EmailAddress))
            {
                return false;
            }
            // Only null or empty counts as missing, so a message made only of spaces passes.
            if (string.IsNullOrEmpty(Message))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// To Validate Login
        /// </summary>
        /// <returns>Flag-return true or false based on login</returns>
        private bool ValidateLogin()
        {
            try
            {
                // A whitespace-only address counts as blank here because of the Trim.
                if (EmailAddress == null || string.IsNullOrEmpty(EmailAddress.Trim()))
                {
                    return true;
                }
                else return false;

            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in SendErrorReport.ValidateLogMail: " + ex.Message);
                return false;

            }
        }
        #endregion DataErrorInfo

    }
}
