namespace DispManager.Communication
{
    /// <summary>
    /// Commands will not be delegated if transmission is not ok.
    /// Invoker instance has to deal with the abortion reason.
    /// </summary>
    public enum TransferResultCode
    {
        Success,
        ToutErr,
        TransmissionErr,
        RxInvalidData,
        TxAckErr,
        IntAborted,
        ExtAborted
    }

    /// <summary>
    /// Job-level outcome, coarser than TransferResultCode.
    /// </summary>
    public enum ComJobResultCode
    {
        OK,
        TransmissionErr,
        ToutErr,
        AbortedErr
    }
}
