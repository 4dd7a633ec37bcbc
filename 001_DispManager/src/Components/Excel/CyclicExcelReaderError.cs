/*
 * Three error kinds: file not found, database error and unknown.
 */
using System.Threading;
using Timer = System.Threading.Timer;

namespace DispManager.Components.Excel
{
    public enum CyclicExcelReaderError
    {
        FileNotFound,
        DataBaseErr,
        UnknownErr
    }
}
