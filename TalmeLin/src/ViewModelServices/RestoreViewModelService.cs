/*
 * Gives the restore screen one shared entry point that forwards calls to the child view models of
 * a single RestoreViewModel. Most methods check whether the AuthListType is OnlineTreeview and use
 * the online tree view model if so, or the other tree view model if not. The trash type adds one
 * more choice: an optimized database or a dedup server uses the tree, and otherwise the non-dedup
 * checked-item list is used. The Execute methods only raise their matching event, so subscribers
 * are notified without holding references to each other. RestoreVM must be assigned before any
 * routing method runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Aga.Controls.Tree;
using IDComponent.Utility;
using BriveDorMessageBox;
using IxteZo;
using TalmeLin.BaseViewModels;
using TalmeLin.EVSOperations;
using TalmeLin.ViewModelServices;
using TalmeLin.ViewModels;

using static TalmeLin.EVSOperations.AuthListType;
using static TalmeLin.Utility.CurrentUserData;

namespace TalmeLin.ViewModelServices
{
    /// <summary>
    /// Inherits RaisePropertyChanged from BaseViewModel, which the IsVersionUIVisible setter uses
    /// to notify bindings.
    /// </summary>
    public sealed class RestoreViewModelService : BaseViewModel
    {
        public delegate void RefreshTreeHandler();

        public event RefreshTreeHandler RefreshTree;

        public delegate void DeviceListRecieved();

        public event DeviceListRecieved DeviceListRecievedHandler;

        public delegate void IsTreeServerDeleteCompleted(bool IsTreeDeleteCompleted);

        public event IsTreeServerDeleteCompleted IsTreeServerDeleteCompletedEvent;

        /// <summary>
        /// When TreeView or ListView checked item is delete
        /// message box is displayed to confirm to the user for the same.
        /// This event is invoked based on the status of user's response to message box.
        /// </summary>
        public delegate void IsRestoreDeleteSelected();

        /// <summary>
        /// This event is invoked if share URL option is selected by user from ListView
        /// context menu.
        /// </summary>
        public delegate void IsShareCommandRaised();

        public delegate void RestoreMessageEvent(string Message, bool visible);

        /// <summary>
        /// This event is invoked when the checked state of an item changes.
        /// </summary>
        public delegate void IsAnyItemChecked(bool isChecked);

        public event IsRestoreDeleteSelected IsRestoreDeleteSelectedEvent;

        public event IsShareCommandRaised IsShareCommandRaisedEvent;

        public event RestoreMessageEvent RestoreMessageEventRaised;

        public event IsAnyItemChecked IsAnyItemCheckedEventRaised;

        private static readonly object padlock = new object();

        /// <summary>
        /// Public field that starts out null and is not assigned in this class; every routing
        /// method dereferences it, so calling one before assignment throws a
        /// NullReferenceException.
        /// </summary>
        public RestoreViewModel RestoreVM;

        static RestoreViewModelService instance = null;

        /// <summary>
        /// Private so that the only instance is the one created through Instance.
        /// </summary>
        private RestoreViewModelService()
        {
        }

        public static RestoreViewModelService Instance
        {
            get
            {
                // The outer check skips the lock on every read once the instance exists; the inner
                // check under the lock stops two threads that both saw null from each creating an
                // instance.
                if (instance == null)
                {
                    lock (padlock)
                    {
                        if (instance == null)
                        {
                            instance = new RestoreViewModelService();
                        }
                    }
                }

                return instance;
            }
        }

        public void RefreshTreeViewExecute()
        {
            RefreshTree?.Invoke();
        }

        /// <summary>
        /// Because the method is async void, the caller cannot await it: control returns at the
        /// await before the device list arrives, and exceptions from GetDeviceList never reach the
        /// caller.
        /// </summary>
        public async void RefreshComboDeviceList()
        {
            await RestoreVM.RestoreCommonHeaderVM.GetDeviceList(AuthListType.OnlineTreeview, true);
        }

        public void DeviceListRecievedExecute()
        {
            DeviceListRecievedHandler?.Invoke();
        }

        public void IsTreeServerDeleteCompletedExecute(bool IsTreeDeleteCompleted)
        {
            IsTreeServerDeleteCompletedEvent?.Invoke(IsTreeDeleteCompleted);
        }

        /// <summary>
        /// Any type other than OnlineTreeview, including trash, switches the enabled state of
        /// RestoreTreeVM.
        /// </summary>
        public void setTreeViewEnable(bool enable, AuthListType restoreType)
        {
            if (restoreType.Equals(OnlineTreeview))
            {
                RestoreVM.RestoreOnlineTreeVM.Istreeenabled = enable;
            }
            else
            {
                RestoreVM.RestoreTreeVM.Istreeenabled = enable;
            }
        }

        /// <summary>
        /// Only the online tree's loading flag is written; for other types this call does nothing,
        /// whereas GetTreeLoading still reads RestoreTreeVM for them.
        /// </summary>
        public void SetTreeLoading(AuthListType restoreType, bool value)
        {
            if (restoreType.Equals(OnlineTreeview))
            {
                RestoreVM.RestoreOnlineTreeVM.IsTreeLoading = value;
            }
        }

        public bool GetTreeLoading(AuthListType restoreType)
        {
            if (restoreType.Equals(OnlineTreeview))
            {
                return RestoreVM.RestoreOnlineTreeVM.IsTreeLoading;
            }
            else
            {
                return RestoreVM.RestoreTreeVM.IsTreeLoading;
            }
        }

        /// <summary>
        /// This method executes delegate IsRestoreDeleteSelectedEvent
        /// if all/any of the items in trashtree/trashlist are selected and user click on
        /// delete item button.
        /// </summary>
        public void IsRestoreDeleteSelectedExecute()
        {
            IsRestoreDeleteSelectedEvent?.Invoke();
        }

        /// <summary>
        /// This method executes delegate IsShareCommandRaisedEvent only from onlineTree
        /// when user select share URL option form the context menu of OnlineTree.
        /// </summary>
        public void IsShareCommandRaisedExecute()
        {
            IsShareCommandRaisedEvent?.Invoke();
        }

        public void RestoreMessageEventExecute(string message, bool visible)
        {
            RestoreMessageEventRaised?.Invoke(message, visible);
        }

        /// <summary>
        /// Plain storage with no change notification, unlike IsVersionUIVisible.
        /// </summary>
        private DateTime? mSnapshotSelectedDateyVar;
        public DateTime? SnapshotSelectedDate
        {
            get { return mSnapshotSelectedDateyVar; }
            set { mSnapshotSelectedDateyVar = value; }
        }

        bool isVersionUIVisible;
        public bool IsVersionUIVisible 
        {
            get
            {
                return isVersionUIVisible;
            }
            // The setter stores the flag, disables the online tree while the version UI is shown
            // (enable is the inverse of value), raises the opened or closed event, and then
            // notifies bindings. For example, true leaves Istreeenabled false and fires
            // PreviousVersionViewOpened. It runs every time, even when the value has not changed.
            set
            {
                isVersionUIVisible = value;
                setTreeViewEnable(!value, OnlineTreeview);
                if (value)
                {
                    PreviousVersionViewOpened?.Invoke();
                }
                else
                {
                    PreviousVersionViewClosed?.Invoke();
                }
                RaisePropertyChanged("IsVersionUIVisible");
            }
        }

        /// <summary>
        /// Builds a path that begins with "/"; for any non-online type it returns just "/". Despite
        /// the getter-style name, it changes check state in the online tree when the search grid is
        /// off.
        /// </summary>
        public string IsSearchGridEnabled(AuthListType authList)
        {
            string selectedText = "/";
            if (authList.Equals(OnlineTreeview))
            {
                if (!RestoreVM.RestoreOnlineTreeVM.IsSearchGridEnabled)
                {
                    // The root is unchecked first and the selected node is then checked, so the
                    // selected node ends up checked. Its FullPath is appended; a path of
                    // "docs/a.txt" yields "/docs/a.txt".
                    RestoreVM.RestoreOnlineTreeVM._treeList.Root.IsChecked = false;
                    RestoreVM.RestoreOnlineTreeVM._treeList.SelectedNode.IsChecked = true;
                    selectedText = selectedText + RestoreVM.RestoreOnlineTreeVM._treeList.SelectedNode.Tag.FullPath.ToString();
                }
                else
                {
                    // With the search grid on, the original name of the selected search item is
                    // appended instead of a tree path.
                    selectedText = selectedText + RestoreVM.RestoreOnlineTreeVM.SelectedItem.OrigName;
                }
            }
            else
                return selectedText;

            return selectedText;
        }

        public List<string> GetRestroreList(AuthListType authListType, string VersionNo, string size)
        {
            if (authListType.Equals(TrashTreeview))
            {
                // An optimized database or a dedup server keeps trash in the tree, so the tree's
                // restore set is used.
                if (ObjUtil.IsOptimizedDB(Username) || UtilDedup.Instance.IsDedupServer)
                {
                    return RestoreVM.RestoreTreeVM.GetRestoreSetList(VersionNo, size);
                }
                else
                {
                    // Non-dedup trash comes from the flat checked list: folders give their path,
                    // and files give "path:size". A file "/a/b.txt" of 120 yields "/a/b.txt:120".
                    // VersionNo and size are not used here.
                    return RestoreVM.RestoreTrashHeaderVM.NonDedupFileInfo.CheckedItems.Select(X => X.IsFolder ? X.FullPath : X.FullPath + ":" + X.FileSize).ToList();
                }
            }
            else if (authListType.Equals(OnlineTreeview))
            {
                return RestoreVM.RestoreOnlineTreeVM.GetRestoreSetList(VersionNo, size);
            }
            else
            {
                return RestoreVM.RestoreTreeVM.GetRestoreSetList(VersionNo, size);
            }
        }

        public string GetrestoreFileSetName(AuthListType RestoreType)
        {
            string key = "";
            // Matches the lowercased enum name against literals, so a case is hit only when a
            // member name lowercases exactly to that literal. Anything unmatched, including the
            // online tree, falls to "RestoreSetData".
            switch (RestoreType.ToString().ToLowerInvariant())
            {
                case "snaphottreeview":
                    key = "ListViewRestoreSet";
                    break;
                // The same optimized-or-dedup test as in GetRestroreList picks between the tree
                // key and the local key.
                case "trashtreeview":
                    if (ObjUtil.IsOptimizedDB(Username) || UtilDedup.Instance.IsDedupServer)
                    {
                        key = "ListViewRestoreSet";
                    }
                    else
                    {
                        key = "LocalRestoreSetData";
                    }
                    break;
                default:
                    key = "RestoreSetData";
                    break;
            }
            return key;
        }

        internal void RestoreNow(string restoreLocation, bool isRestoreToOrigChecked, AuthListType restoreType)
        {
            if (restoreType.Equals(OnlineTreeview))
            {
                RestoreVM.RestoreOnlineTreeVM.RestoreNow(restoreLocation, isRestoreToOrigChecked);
            }
            else
            {
                RestoreVM.RestoreTreeVM.RestoreNow(restoreLocation, isRestoreToOrigChecked);
            }
        }

        /// <summary>
        /// Uses the same branches as GetRestroreList, but tests the optimized database through the
        /// Util passed in rather than ObjUtil.
        /// </summary>
        internal int GetCheckedItesmCount(AuthListType restoreType, Util objUtil)
        {
            if (restoreType.Equals(TrashTreeview))
            {
                if (objUtil.IsOptimizedDB(Username) || UtilDedup.Instance.IsDedupServer)
                {
                    return RestoreVM.RestoreTreeVM._treeList.CheckedNodes.Count;
                }
                else
                {
                    return RestoreVM.RestoreTrashHeaderVM.NonDedupFileInfo.CheckedItems.Count;
                }
            }
            else if (restoreType.Equals(OnlineTreeview))
            {
                return RestoreVM.RestoreOnlineTreeVM._treeList.CheckedNodes.Count;
            }
            else
            {
                return RestoreVM.RestoreTreeVM._treeList.CheckedNodes.Count;
            }
        }

        /// <summary>
        /// The trash non-dedup case is not separated here; any non-online type returns the nodes of
        /// RestoreTreeVM.
        /// </summary>
        internal ICollection<Aga.Controls.Tree.TreeNode> GetCheckedItems(AuthListType restoreType)
        {
            if (restoreType.Equals(OnlineTreeview))
            {
                return RestoreVM.RestoreOnlineTreeVM._treeList.CheckedNodes;
            }
            else
            {
                return RestoreVM.RestoreTreeVM._treeList.CheckedNodes;
            }
        }

        internal void DeleteCheckedItems(AuthListType restoreType)
        {
            if (restoreType.Equals(OnlineTreeview))
            {
                RestoreVM.RestoreOnlineTreeVM._treeList.DeleteCheckedItems();
            }
            else
            {
                RestoreVM.RestoreTreeVM._treeList.DeleteCheckedItems();
            }
        }

        public void UpdateRestoreTree(AuthListType restoreType)
        {
            if (restoreType.Equals(OnlineTreeview))
            {
                RestoreVM.RestoreOnlineTreeVM.ChangeSnapshotDetailsExecute();
            }
            else
            {
                RestoreVM.RestoreTreeVM.ChangeSnapshotDetailsExecute();
            }
        }

        /// <summary>
        /// For the online tree, this also clears the restoring and search-in-progress flags; the
        /// other tree only receives the visibility value.
        /// </summary>
        public void IsSearchListViewEnabled(AuthListType restoreType, bool value)
        {
            if (restoreType.Equals(OnlineTreeview))
            {
                RestoreVM.RestoreOnlineTreeVM.IsSearchListViewEnabled = value;
                RestoreVM.RestoreOnlineTreeVM.IsDataRestoring = false;
                RestoreVM.RestoreOnlineTreeVM.IsSearchInProgress = false;
            }
            else
            {
                RestoreVM.RestoreTreeVM.IsSearchListViewEnabled = value;
            }
        }

        /// <summary>
        /// Returns paths only, without the ":size" suffix that the non-dedup branch of
        /// GetRestroreList adds to files.
        /// </summary>
        internal List<string> GetTrashCheckedListItems()
        {
            return RestoreVM.RestoreTrashHeaderVM.NonDedupFileInfo.CheckedItems.Select(x => x.FullPath).ToList();
        }
        public void SetItemChecked(bool isChecked)
        {
            IsAnyItemCheckedEventRaised?.Invoke(isChecked);
        }
        /// <summary>
        /// Any type other than OnlineTreeview is answered by RestoreTreeVM.
        /// </summary>
        public bool IsEmptyTree(AuthListType authlist)
        {
            if (authlist.Equals(OnlineTreeview))
            {
                return RestoreVM.RestoreOnlineTreeVM.IsTreeEmpty();
            }
            return RestoreVM.RestoreTreeVM.IsTreeEmpty();
        }

        /// <summary>
        /// These two events are raised only from the IsVersionUIVisible setter, one for each
        /// direction of the change.
        /// </summary>
        public event PreviousVersionViewHandler PreviousVersionViewClosed;
        public event PreviousVersionViewHandler PreviousVersionViewOpened;
        public delegate void PreviousVersionViewHandler();
    }
}
