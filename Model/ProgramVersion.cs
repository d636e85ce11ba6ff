/*
 * Holds release information in private fields exposed only through get/set properties. Each
 * property passes values straight through with no checks. Every string starts as String.Empty and
 * Compulsory starts at 0, so a new instance returns no null unless a caller assigns one.
 */
using System;

namespace Model
{
    public class ProgramVersion
    {
        private String versionNo = String.Empty;

        private String versionCode = String.Empty;

        private String content = String.Empty;

        private int compulsory = 0;

        private String appUrl = String.Empty;


        public String VersionNo
        {
            get
            {
                return versionNo;
            }
            set
            {
                versionNo = value;
            }
        }

        /// <summary>
        /// VersionCode is a string, so ordering two codes with an ordinal string comparison goes
        /// character by character: "10" sorts before "9".
        /// </summary>
        public String VersionCode
        {
            get
            {
                return versionCode;
            }
            set
            {
                versionCode = value;
            }
        }

        public String Content
        {
            get
            {
                return content;
            }
            set
            {
                content = value;
            }
        }

        /// <summary>
        /// Compulsory is an int, not a bool. It starts at 0 and keeps whatever value is assigned.
        /// </summary>
        public int Compulsory
        {
            get
            {
                return compulsory;
            }
            set
            {
                compulsory = value;
            }
        }

        public String AppUrl
        {
            get
            {
                return appUrl;
            }
            set
            {
                appUrl = value;
            }
        }
    }
}
