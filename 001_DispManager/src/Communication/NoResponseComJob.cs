namespace DispManager.Communication
{
    /// <summary>
    /// A job that only sends its data; the dispatcher goes on to the next job without waiting.
    /// </summary>
    public class NoResponseComJob : ComJob
    {
        public NoResponseComJob(byte[] data)
            : base(data)
        {
            ResponseToutms = 0;
        }

        public override bool CheckResponseComplete()
        {
            return true;
        }
    }
}
