namespace SyriZo
{
    /// <summary>
    /// Grades of a network bandwidth record (NetworkBandwidthParameters.StatusDescription), in the order of the older
    /// Description enum of the bandwidth program: low download, low upload, high latency, high jitter, decent download,
    /// decent upload, decent latency, decent jitter, good, very good, best, no internet.
    /// </summary>
    public static class StatusDescription
    {
        public const int NO_DOWNLOAD = 0;
        public const int NO_UPLOAD = 1;
        public const int NO_LATENCY = 2;
        public const int NO_JITTER = 3;
        public const int NETWORK_FAIR = 4;
        public const int NETWORK_FAIR_POOR_UPLOAD = 5;
        public const int NETWORK_FAIR_POOR_LATENCY = 6;
        public const int NETWORK_FAIR_POOR_JITTER = 7;
        public const int NETWORK_OKAY = 8;
        public const int NETWORK_VERY_GOOD = 9;
        public const int NETWORK_EXZCLLENT = 10;
        public const int NO_INTERNET_CONNECTION = 11;
    }

    /// <summary>
    /// Overall grade of a network bandwidth record (NetworkBandwidthParameters.FinalStatus), in the order of the older Status enum.
    /// </summary>
    public static class NetworkStatus
    {
        public const int BAD = 0;
        public const int AVERAGE = 1;
        public const int GOOD = 2;
        public const int NO_INTERNET_CONNECTION = 3;
    }
}
