/*
 * Serializable message describing an update: a command string, a minutes value and a target
 * folder.
 */
using System;

namespace Utility.Modules
{
    [Serializable]
    public class UpdateCommand
    {
        private string command =string.Empty;

        public string Command
        {
            get { return command; }
            set { command = value; }
        }


        /// <summary>
        /// Defaults to 5 when the sender does not set it.
        /// </summary>
        private int updateRemainMinutes=5;

        public int UpdateRemainMinutes
        {
            get { return updateRemainMinutes; }
            set { updateRemainMinutes = value; }
        }


        private string updateFolder = string.Empty;

        /// <summary>
        /// 更新文件夹
        /// </summary>
        public string UpdateFolder
        {
            get { return updateFolder; }
            set { updateFolder = value; }
        }

    }
}
