namespace Melmeto.Csua.Mac.Outlook
{
    /// <summary>
    /// Tracks default signatures. This is used to:
    /// (1) Ensure that a default signature has been set for new message and replies/forwards.
    /// (2) Ensure the the default signature records in the Hx database are synchronised with the record blobs in msdb.
    /// </summary>
    public sealed class OutlookDefaultSignatures
    {
        /// <summary>
        /// Null until a default new message signature has been recorded.
        /// </summary>
        private long? _newMessage;
        /// <summary>
        /// Null until a default replies and forwards signature has been recorded.
        /// </summary>
        private long? _repliesOrForwards;

        public OutlookDefaultSignatures()
        {
        }

        /// <summary>
        /// Stored as a nullable long so that an unset default can be told apart from any stored
        /// value.
        /// </summary>
        public long? NewMessage
        {
            get => _newMessage;
            set => _newMessage = value;
        }

        public long? RepliesOrForwards
        {
            get => _repliesOrForwards;
            set => _repliesOrForwards = value;
        }
    }
}
