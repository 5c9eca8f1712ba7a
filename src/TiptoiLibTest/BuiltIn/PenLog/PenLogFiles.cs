/*
 * Builds absolute paths to sample pen log files, one per revision, in a folder under
 * Application.dataPath.
 */
using UnityEngine;

namespace TiptoiLibTest.BuiltIn.PenLog
{
    public class PenLogFiles
    {
        /// <summary>
        /// Computed once, when the class is first used; each property appends its file name on
        /// every access.
        /// </summary>
        static readonly string _folderPath = Application.dataPath + "/TiptoiLibTest/BuiltIn/PenLogFiles";
        public string Rev1Path { get { return _folderPath + "/Rev1.log"; } }
        /// <summary>
        /// The file names mix casing and suffixes, so on case-sensitive file systems they must
        /// match the files exactly.
        /// </summary>
        public string Rev2Path { get { return _folderPath + "/REV2_DE.log"; } }
        public string Rev3Path { get { return _folderPath + "/REV3_DE.log"; } }
        public string Rev4PrePath { get { return _folderPath + "/REV4_PRE.log"; } }
        public string Rev5Path { get { return _folderPath + "/REV5.log"; } }
        public string Rev6Path { get { return _folderPath + "/REV6.log"; } }
        public string Rev7Path { get { return _folderPath + "/REV7.log"; } }
        public string Rev8Path { get { return _folderPath + "/REV8.log"; } }
        public string Rev9Path { get { return _folderPath + "/REV9.log"; } }
        public string Rev10Path { get { return _folderPath + "/REV10.log"; } }
        public string Rev11Path { get { return _folderPath + "/REV11_NL.log"; } }
        public string Rev11PrePath { get { return _folderPath + "/REV11_PRE.log"; } }
        public string Rev12Path { get { return _folderPath + "/REV12.log"; } }
    }
}
