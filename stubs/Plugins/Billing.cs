// Stand-in for the phone's in-app billing service (Google Play billing, as AndroidGoogleIAP calls it). There is
// no store here and no one pays: every purchase is answered unpaid. Only a test's own call may make it answer paid.
using System;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Game.Tests")]

public class BillingResult
{
    public string productId;
    public bool isPaid;
}

public static class GoogleBilling
{
    internal static bool answerPaid;

    /// <summary>Asks billing to sell a product; the answer comes back through onResult.</summary>
    public static void Purchase(string productId, Action<BillingResult> onResult)
    {
        onResult(new BillingResult { productId = productId, isPaid = answerPaid });
    }
}
