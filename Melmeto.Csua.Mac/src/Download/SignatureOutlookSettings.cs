/*
 * Carries the Outlook-related settings returned with a signature response: default signature ids
 * for new messages and replies, and three further options. The default ids may be null.
 */
namespace Melmeto.Csua.Mac.Download
{
    using System;

    internal sealed class SignatureOutlookSettings
    {
        private readonly Guid? _defaultNew;
        private readonly Guid? _defaultReply;
        private readonly bool _disableSignatureSelection;
        private readonly bool _removeExistingSignatures;
        private readonly int _updateFrequency;

        /// <summary>
        /// The constructor takes updateFrequency before removeExistingSignatures, which is not the
        /// order of the fields or properties, so pass arguments by name when changing calls.
        /// </summary>
        public SignatureOutlookSettings(Guid? defaultNew, Guid? defaultReply, bool disableSignatureSelection, int updateFrequency, bool removeExistingSignatures)
        {
            _defaultNew = defaultNew;
            _defaultReply = defaultReply;
            _disableSignatureSelection = disableSignatureSelection;
            _updateFrequency = updateFrequency;
            _removeExistingSignatures = removeExistingSignatures;
        }

        public Guid? DefaultNew
        {
            get => _defaultNew;
        }

        public Guid? DefaultReply
        {
            get => _defaultReply;
        }

        public bool DisableSignatureSelection
        {
            get => _disableSignatureSelection;
        }

        public bool RemoveExistingSignatures
        {
            get => _removeExistingSignatures;
        }

        public int UpdateFrequency
        {
            get => _updateFrequency;
        }
    }
}
