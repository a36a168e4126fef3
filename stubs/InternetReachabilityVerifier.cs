// Stands in for the InternetReachabilityVerifier asset: whether the internet connection was verified.
// No network is checked: the status is Offline unless a test sets Instance.status.
public class InternetReachabilityVerifier
{
    public enum Status { Offline, NetVerified }

    static InternetReachabilityVerifier _instance;

    public static InternetReachabilityVerifier Instance
    {
        get { return _instance ?? (_instance = new InternetReachabilityVerifier()); }
    }

    // Test side: settable.
    public Status status { get; set; } = Status.Offline;
}
