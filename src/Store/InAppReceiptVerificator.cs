namespace Store
{
    /// <summary>The App Store receipt holder of the iOS path; Android has no app receipt.</summary>
    public class InAppReceiptVerificator
    {
        public static string AppStoreReceipt
        {
            get { return string.Empty; }
        }
    }
}
