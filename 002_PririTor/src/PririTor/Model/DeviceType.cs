/*
 * Android is the only value; SendCommentAsync takes it along with the device name.
 */
namespace PririTor.Model
{
    public enum DeviceType
    {
        Android
    }
}
