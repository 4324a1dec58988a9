namespace CalteLio.Manager
{
    public static class Common
    {
        /// <summary>A file size for people, such as "1.5 MB".</summary>
        public static string GetStringFromSize(long bytes)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB" };
            double size = bytes;
            int unit = 0;
            // The unit < Length - 1 bound stops at TB so the index stays in the array. For
            // example, 1536 gives "1.5 KB".
            while (size >= 1024 && unit < units.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            return string.Format("{0:0.#} {1}", size, units[unit]);
        }
    }
}
