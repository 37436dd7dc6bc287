/*
 * Abstracts getting the device_info record that UserManager.CheckUsernameAsync takes.
 */
using WelneVik.Library.Models;

namespace WelneVik.Library.Helpers
{
    public interface IDeviceInfo
    {
        device_info GetDeviceInfo();
    }
}
