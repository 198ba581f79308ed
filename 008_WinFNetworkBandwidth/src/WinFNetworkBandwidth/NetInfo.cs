/*
 * Two enums label network quality: detailed download, upload, latency and jitter descriptions, and
 * coarse status levels.
 */
namespace WinFNetworkBandwidth
{
    enum Description
    {
        low_download,
        low_upload,
        high_latency,
        high_jitter,
        decent_download,
        decent_upload,
        decent_latency,
        decent_jitter,
        good,
        very_good,
        best,
        no_internet
    };


    enum Status
    {
        /// <summary>
        /// Values default to 0 through 3 in declared order.
        /// </summary>
        poor, decent, good, no_internet
    };
}
