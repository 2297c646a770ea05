/*
 * Delegate type for a callback that receives one file path string.
 */
namespace Com.IOUtil
{
    public delegate void DelayCallback(string file);
}
