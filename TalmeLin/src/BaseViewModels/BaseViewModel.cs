using System;
using System.ComponentModel;
using IDComponent.AppResource;
using IDComponent.Utility;
using TalmeLin.Utility;

namespace TalmeLin.BaseViewModels
{
    /// <summary>
    /// Base of every view model: property-change notification, the current user's paths and
    /// resource names, and trace logging.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        #region Declarations
        private Util objUtil;
        private Client.Utility.GlobalOperation globalOp;

        protected string IBCOMMON = "IBCOMMON";
        protected string IBWINSERVERINI = string.Empty;
        protected string IBWINIDRIVEINI = string.Empty;
        protected string ELMERAIDRIVE = string.Empty;
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        public BaseViewModel()
        {
            IBWINSERVERINI = ResourceDictionary.Resources.GetResource("IBWINSERVERINI");
            IBWINIDRIVEINI = ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
            ELMERAIDRIVE = ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
        }

        #region Properties
        /// <summary>The current user's data folder.</summary>
        public string AppPath
        {
            get { return CurrentUserData.AppPath; }
        }

        /// <summary>Util over the current user's data and exe folders, made on first use.</summary>
        public Util ObjUtil
        {
            get
            {
                if (objUtil == null)
                    objUtil = new Util(CurrentUserData.AppPath, CurrentUserData.ExePath);
                return objUtil;
            }
        }

        /// <summary>The current user's operation settings, made on first use.</summary>
        public Client.Utility.GlobalOperation GlobalOp
        {
            get
            {
                if (globalOp == null)
                    globalOp = new Client.Utility.GlobalOperation();
                return globalOp;
            }
        }
        #endregion

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Writes "method: message" to the trace file; never throws.</summary>
        public void Log(string message, string methodName)
        {
            try
            {
                ObjUtil.Write_Trace(methodName + ": " + message);
            }
            catch (Exception)
            { }
        }
    }
}
