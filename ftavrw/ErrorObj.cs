namespace ftavrw
{
    /// <summary>
    /// Error state read by AppClose().
    /// </summary>
    internal static class ErrorObj
    {
        public static bool isError;
        public static string mes;
        public static ErrorCode code;

        /// <summary>
        /// Also sets isError, which no member of this class ever clears again.
        /// </summary>
        public static void setMes(string mes, ErrorCode code)
        {
            isError = true;
            ErrorObj.mes = mes;
            ErrorObj.code = code;
        }
    }
}
