namespace Velletec.TSS.Client.Entities
{
    /// <summary>The result field of a TSS reply (as 011's TssResult).</summary>
    internal enum TssResult
    {
        Failed = 0,
        Succeeded = 1,
        SucceededWithInfo = 2,
        SucceededWithEof = 3,
        BeginTransfer = 4,
        Verified = 5
    }
}
