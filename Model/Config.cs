/*
 * Process-wide settings kept in static mutable fields, with no loading or locking of their own.
 * path is relative, so it resolves against the current working directory, not the program folder
 * that Const.SQLDBPath uses.
 */
using System;

namespace Model
{
    public static class Config
    {
        public static string path = "Config.xml";

        public static bool autoStartUp = false;

        public static bool autoLogin = false;

        public static bool savePwd = false;

        public static bool topMost = false;

        public static bool hideIcon = false;

        public static bool remind = false;

        /// <summary>
        /// remindTime and lastRemindTime have no initializer, so they start at 0 and
        /// DateTime.MinValue.
        /// </summary>
        public static int remindTime;

        public static DateTime lastRemindTime;

        public static bool autoUpload = false;

        public static int uploadTime = 0;

        public static int autoState = 0;

        public static DateTime lastUploadTime;
    }
}
