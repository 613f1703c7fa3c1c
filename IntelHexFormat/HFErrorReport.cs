/*
 * Keeps one process-wide error state in static fields: Set marks an error with its message and the
 * offending line, and Reset clears all three.
 */
namespace IntelHexFormat
{
    internal struct HFErrorReport
    {
        public static bool IsError;
        public static string Mes;
        public static string Line;

        public static void Set(string mes, string line)
        {
            IsError = true;
            Mes = mes;
            Line = line;
        }
        public static void Reset()
        {
            IsError = false;
            Mes = null;
            Line = null;
        }
    }
}
