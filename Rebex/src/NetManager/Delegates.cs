namespace NetManager {
    /// <summary>
    /// Reports progress: the total, the value reached and a text for the step.
    /// </summary>
    public delegate void MyProgress(long total, long value, string op);

    /// <summary>
    /// Handles a message of the TCP link.
    /// </summary>
    public delegate void NetHandler(object obj);
}
