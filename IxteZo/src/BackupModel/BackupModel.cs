/*
 * Offers three backup operations, each public method forwarding to a private Internal counterpart.
 * Reading and writing a backup set build a new Util on every call, rooted at a fixed ProgramData
 * folder and the application's base directory, and leave the file work to it; writing stores the
 * set's definition and then its content. BackupNow wraps its arguments in an ApplicationCommand
 * and hands it to the caller's TCPClient.
 */
using System;
using System.Collections.Generic;
using IDComponent.Utility;
using IDComponent.TCP;
using System.Diagnostics;

namespace IxteZo.BackupModel
{
    public interface IBackupModel
    {
        void WriteBackupSetToXml(string backupSetName, string userName,BackupSetType backupSetType, string content);

        /// <summary>
        /// content is passed by ref, so the callee may fill or replace the caller's list.
        /// </summary>
        void ReadBackupSetXml(string backupSetName,string userName, ref List<string> content);

        void BackupNow(string structParams, TCPClient tcpClient, string BackupSetName);
    }
    public class BackupModel : IBackupModel
    {
        public string FileName { get; set; }
        public string FileSize { get; set; }
        public int FilesCount { get; set; }
        public bool IsFolder { get; set; }

        public void ReadBackupSetXml(string backupSetName, string userName,ref List<string> content)
        {
            InternalReadBackupSetXml(backupSetName, userName, ref content);
        }

        private void InternalReadBackupSetXml(string backupSetName,string userName, ref List<string> content)
        {
            var objUtil = new Util("C:\\ProgramData\\Brivedor\\", AppDomain.CurrentDomain.BaseDirectory);

            objUtil.ReadBackupSetContent(backupSetName,userName,ref content);
        }

        public void WriteBackupSetToXml(string backupSetName, string userName, 
            BackupSetType backupSetType, string content)
        {
            InternalWriteBackupSetToXml(backupSetName,userName, backupSetType, content);
        }

        private void InternalWriteBackupSetToXml(string backupSetName, string userName, 
            BackupSetType backupSetType, string content)
        {
            var objUtil = new Util("C:\\ProgramData\\Brivedor\\", AppDomain.CurrentDomain.BaseDirectory);

            // The definition, carrying the set type, is written before the content; both calls are
            // keyed by set name and user name.
            objUtil.WriteBackupSetXML(backupSetName,userName, backupSetType);

            objUtil.WriteBackupSetContent(backupSetName, userName, content);
        }

        public void BackupNow(string structParams, TCPClient tcpClient, string BackupSetName)
        {
            InternalBackupNow(structParams, tcpClient, BackupSetName);
        }

        private void InternalBackupNow(string structParams, TCPClient tcpClient, string BackupSetName)
        {
            // Tags the command with the sender id "MAINUI", the current process id and the account
            // the process runs under, alongside the caller's parameters and set name.
            var appCommand = new ApplicationCommand("MAINUI", ApplicationCommands.BackupNow, structParams, Process.GetCurrentProcess().Id, Environment.UserName, BackupSetName);

            SendMessage(appCommand, tcpClient);
        }
        
        public void SendMessage(TCPMessage message,TCPClient tcpClient)
        {
            tcpClient.SendMessage(message);
        }
    }
}
