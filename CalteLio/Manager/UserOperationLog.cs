using System;
using System.IO;

namespace CalteLio.Manager
{
    /// <summary>
    /// What the user did. SettingDialog logs a group's first name plus the chosen index, so the
    /// names of each group stand in order.
    /// </summary>
    public enum UserOperationEx
    {
        USER_OPERATION_OPENFILE,
        USER_OPERATION_START_CUT,
        USER_OPERATION_COMPLETE_CUT,
        USER_OPERATION_SETTING_CUSTOM_MODE,
        USER_OPERATION_SETTING_FIX_MODE,
        USER_OPERATION_SETTING_GIF_SIZE_MODE_1,
        USER_OPERATION_SETTING_GIF_SIZE_MODE_2,
        USER_OPERATION_SETTING_GIF_SIZE_MODE_3,
        USER_OPERATION_SETTING_GIF_SIZE_MODE_4,
        USER_OPERATION_SETTING_GIF_SIZE_MODE_5,
        USER_OPERATION_SETTING_IF_SAVE_MUSIC_NO,
        USER_OPERATION_SETTING_IF_SAVE_MUSIC_YES,
        USER_OPERATION_SETTING_EXE_DEVICE_GAME,
        USER_OPERATION_SETTING_EXE_DEVICE_MOBILE,
        USER_OPERATION_SETTING_EXE_DEVICE_TABLET
    }

    /// <summary>Writes the user's operations to a local log, one line each.</summary>
    public static class UserOperationLog
    {
        private static object _lock = new object();

        public static void LogMessage(UserOperationEx operation, string info = "")
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CalteLio");
            lock (_lock)
            {
                Directory.CreateDirectory(dir);
                File.AppendAllText(Path.Combine(dir, "UserOperation.log"),
                    string.Format("[{0:yyyy-MM-dd HH:mm:ss}] {1} {2}{3}", DateTime.Now, operation, info, Environment.NewLine));
            }
        }
    }
}
