/*
 * Builds the restore screen from four child view-models created once in the constructor. The
 * header view-model loads the device list asynchronously, stores the chosen device in the shared
 * ViewModelService, and then signals RestoreViewModelService. Tree view-models read that selected
 * device to list folders and to tag a restore. RestoreNow writes the checked paths to a set file
 * under the user's folder, fills a GlobalOperation whose flags follow the tree's type, and awaits
 * ExecuteThread. IsRestoreInProgress is raised while that run is awaited.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Aga.Controls.Tree;
using Client.ClientEVSOperations;
using Client.Utility;
using IDComponent.Utility;
using IxteZo.RestoreModel;
using TalmeLin.BaseViewModels;
using TalmeLin.EVSOperations;
using TalmeLin.Utility;
using TalmeLin.ViewModelServices;

namespace TalmeLin.ViewModels
{
    using TalmeLin.ViewModels.RestoreViewModels;

    /// <summary>
    /// The restore screen: the device header, the online and local trees, and the trash header.
    /// </summary>
    public class RestoreViewModel : BaseViewModel
    {
        public RestoreViewModel()
        {
            // The header and trash view-models take no arguments; the online tree fixes its own
            // type in its constructor.
            RestoreCommonHeaderVM = new RestoreCommonHeaderViewModel();
            RestoreOnlineTreeVM = new RestoreOnlineTreeViewModel();
            RestoreTreeVM = new RestoreTreeViewModel(AuthListType.LocalTreeview);
            RestoreTrashHeaderVM = new RestoreTrashHeaderViewModel();
        }

        /// <summary>
        /// Each child is assigned only in the constructor, so bindings keep the same instances for
        /// the screen's lifetime.
        /// </summary>
        public RestoreCommonHeaderViewModel RestoreCommonHeaderVM { get; private set; }
        public RestoreOnlineTreeViewModel RestoreOnlineTreeVM { get; private set; }
        public RestoreTreeViewModel RestoreTreeVM { get; private set; }
        public RestoreTrashHeaderViewModel RestoreTrashHeaderVM { get; private set; }
    }
}

namespace TalmeLin.ViewModels.RestoreViewModels
{

    /// <summary>The computer chooser above the restore trees.</summary>
    public class RestoreCommonHeaderViewModel : BaseViewModel
    {
        /// <summary>
        /// The whole collection is replaced on each load rather than cleared, which is why a change
        /// notification is raised by hand.
        /// </summary>
        public ObservableCollection<ComboBoxItemDeviceID> DeviceList { get; private set; }

        /// <summary>
        /// Lists the account's (or the local backup's) computers; the first becomes the selected
        /// restore device unless keepSelection finds the selected one in the new list.
        /// </summary>
        public async Task GetDeviceList(AuthListType authListType, bool keepSelection)
        {
            try
            {
                ObservableCollection<ComboBoxItemDeviceID> devices = await new RestorePCDetails(authListType).GetDeviceList();
                // A null result becomes an empty list, so the lookups below do not throw; with an
                // empty list the selected device becomes null.
                DeviceList = devices ?? new ObservableCollection<ComboBoxItemDeviceID>();
                RaisePropertyChanged(nameof(DeviceList));
                ComboBoxItemDeviceID selected = ViewModelService.Instance.SelectedDeviceInRestore;
                // For example, with keepSelection set and the new list holding devices X and Y, a
                // selected Y is kept. A selected Z instead falls back to X. All returns true on an
                // empty list, so the selection becomes null.
                if (!keepSelection || selected == null || DeviceList.All(device => device.DeviceID != selected.DeviceID))
                    ViewModelService.Instance.SelectedDeviceInRestore = DeviceList.FirstOrDefault();
                // Raised only after the selection is settled, so listeners see the new device; an
                // exception earlier skips it.
                RestoreViewModelService.Instance.DeviceListRecievedExecute();
            }
            catch (Exception ex)
            {
                // On failure the error is only logged; DeviceList keeps its previous value and no
                // signal is raised.
                Log(ex.Message, nameof(GetDeviceList));
            }
        }
    }

    /// <summary>
    /// A restore tree (local backup, trash or snapshot): its content, state flags and the restore
    /// of its checked items.
    /// </summary>
    public class RestoreTreeViewModel : BaseViewModel
    {
        public TreeList _treeList = new TreeList();
        /// <summary>
        /// Chooses the kind of listing, the set-file name and which restore flags RestoreNow sets.
        /// </summary>
        protected AuthListType treeType;

        public RestoreTreeViewModel(AuthListType treeType)
        {
            this.treeType = treeType;
        }

        public bool Istreeenabled { get; set; }
        public bool IsTreeLoading { get; set; }
        public bool IsSearchListViewEnabled { get; set; }
        public EVSSnapshot SnapshotDetails { get; set; }

        public bool IsTreeEmpty()
        {
            // Counts only top-level nodes.
            return _treeList.Root.Nodes.Count == 0;
        }

        /// <summary>
        /// The checked paths; for a version restore (versionNo set) the selected file as
        /// "path:version:size".
        /// </summary>
        public virtual List<string> GetRestoreSetList(string versionNo, string size)
        {
            // A version restore wins over checked items when a node is selected. For example,
            // FullPath "/a/b.txt", versionNo "3" and size "100" give "/a/b.txt:3:100". With no
            // selected node, it falls back to the checked list.
            if (!string.IsNullOrEmpty(versionNo) && _treeList.SelectedNode != null)
                return new List<string>() { _treeList.SelectedNode.Tag.FullPath + ":" + versionNo + ":" + size };
            // The empty strings that RestoreNow passes lead here in this class's implementation.
            return _treeList.CheckedNodes.Select(node => node.Tag.FullPath).ToList();
        }

        /// <summary>
        /// Writes the restore set file and hands the restore to the service; the files go to
        /// restoreLocation, or back where they came from when toOriginal is set.
        /// </summary>
        public async void RestoreNow(string restoreLocation, bool toOriginal)
        {
            try
            {
                GlobalOperation globalOp = new GlobalOperation();
                // The service supplies the base name for this tree type; OpName below is that name
                // without ".txt".
                string setFile = RestoreViewModelService.Instance.GetrestoreFileSetName(treeType) + ".txt";
                string userDir = globalOp.sAppPath + IBCOMMON + "\\" + globalOp.sUsername + "\\";
                // The folder is created before writing, and WriteAllLines replaces any earlier set
                // file.
                Util.CreateDirStructure(userDir);
                File.WriteAllLines(userDir + setFile, GetRestoreSetList(string.Empty, string.Empty), Encoding.UTF8);

                string sessionFile = string.Empty;
                // The timestamped session file name is returned through the ref argument.
                Util.CreateTimeStampFile(ref sessionFile);
                globalOp.OpType = "Restore";
                globalOp.OpName = Path.GetFileNameWithoutExtension(setFile);
                globalOp.sBkpsetFile = userDir + setFile;
                globalOp.sFilesFrom = userDir + setFile;
                globalOp.sSourcePath = "/";
                globalOp.sTerminateFile = "restore_term_" + globalOp.sUsername + ".txt";
                // A restore to the original location sends an empty destination plus the flag, and
                // passes false as the fourth argument of ThreadInterfaceAsync.
                globalOp.sDestPath = toOriginal ? string.Empty : restoreLocation;
                globalOp.org_loc_restore = toOriginal;
                // All three flags test the same treeType, so at most one is true; the online tree
                // leaves all of them false.
                globalOp.bIsLocalBackup = treeType == AuthListType.LocalTreeview;
                globalOp.isTrashRestore = treeType == AuthListType.TrashTreeview;
                globalOp.IsSnapShotRestore = treeType == AuthListType.SnaphotTreeview;
                globalOp.sSessionFile = sessionFile;
                // Without a selected device, deviceID keeps its default.
                if (ViewModelService.Instance.SelectedDeviceInRestore != null)
                    globalOp.deviceID = ViewModelService.Instance.SelectedDeviceInRestore.DeviceID;
                object snapshot = null;
                // Snapshot dates are passed only for a snapshot tree that has details; otherwise
                // null goes through.
                if (globalOp.IsSnapShotRestore && SnapshotDetails != null)
                    snapshot = new GlobalType.SnapshotDetail() { startDate = SnapshotDetails.StartDate, endDate = SnapshotDetails.EndDate };

                ViewModelService.Instance.IsRestoreInProgress = true;
                ExecuteThread executeThread = new ExecuteThread();
                // The thread object is registered under the Restore operation in CurrentUserData
                // before the run starts.
                CurrentUserData.SetDictionary(OperationType.Restore, executeThread);
                TaskResults result = await executeThread.ThreadInterfaceAsync(globalOp, new GlobalType.SearchMethods(), new GlobalType.RenameDetail(), !toOriginal, snapshot);
                ViewModelService.Instance.IsRestoreInProgress = false;
                if (!result.isExecuted)
                    Log(result.errors, nameof(RestoreNow));
            }
            catch (Exception ex)
            {
                Log(ex.Message, nameof(RestoreNow));
            }
        }

        /// <summary>Lists the tree's top folder again, for the snapshot dates now set.</summary>
        public void ChangeSnapshotDetailsExecute()
        {
            try
            {
                // The listing targets the selected device and refills this tree from its root,
                // starting at "/".
                AuthList authList = new AuthList(ViewModelService.Instance.SelectedDeviceInRestore, _treeList, _treeList.Root);
                authList.snapShotDetails = SnapshotDetails;
                authList.GetAuthlistData(treeType, "/");
            }
            catch (Exception ex)
            {
                Log(ex.Message, nameof(ChangeSnapshotDetailsExecute));
            }
        }
    }

    /// <summary>The tree of the online backup, with its search results.</summary>
    public class RestoreOnlineTreeViewModel : RestoreTreeViewModel
    {
        public RestoreOnlineTreeViewModel() : base(AuthListType.OnlineTreeview)
        {
        }

        public bool IsSearchGridEnabled { get; set; }
        public bool IsDataRestoring { get; set; }
        public bool IsSearchInProgress { get; set; }
        public SearchResultModel SelectedItem { get; set; }
    }

    /// <summary>The trash header; for accounts without dedup, the trash is a plain file list.</summary>
    public class RestoreTrashHeaderViewModel : BaseViewModel
    {
        public RestoreTrashHeaderViewModel()
        {
            // Created once; the trash's checked entries accumulate in this object's list.
            NonDedupFileInfo = new NonDedupFileList();
        }

        public NonDedupFileList NonDedupFileInfo { get; private set; }
    }

    /// <summary>The checked entries of the trash list.</summary>
    public class NonDedupFileList
    {
        public NonDedupFileList()
        {
            CheckedItems = new List<NonDedupFileItem>();
        }

        public List<NonDedupFileItem> CheckedItems { get; private set; }
    }

    public class NonDedupFileItem
    {
        public bool IsFolder { get; set; }
        public string FullPath { get; set; }
        public string FileSize { get; set; }
    }
}
