/*
 * Declares an internal class EncodingType that has no members.
 */
namespace Com.IOUtil {
    class EncodingType {
    }
}
