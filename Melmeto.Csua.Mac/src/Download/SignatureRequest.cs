/*
 * Holds what is posted to the signature service: the sender address, machine information, the
 * requested client types and a context map. SignatureDownloader builds one for each address, with
 * distinct client types and an empty context.
 */
namespace Melmeto.Csua.Mac.Download
{
    using System.Collections.Generic;

    internal sealed class SignatureRequest
    {
        private readonly IReadOnlyCollection<ClientType> _clientTypes;
        private readonly IReadOnlyDictionary<string, string> _context;
        private readonly MachineInfo _machineInfo;
        private readonly string _sender;

        public SignatureRequest(string sender, MachineInfo machineInfo, IReadOnlyCollection<ClientType> clientTypes, IReadOnlyDictionary<string, string> context)
        {
            _sender = sender;
            _machineInfo = machineInfo;
            _clientTypes = clientTypes;
            // Both collections are stored by reference, not copied.
            _context = context;
        }

        public IReadOnlyCollection<ClientType> ClientTypes
        {
            get => _clientTypes;
        }

        public IReadOnlyDictionary<string, string> Context
        {
            get => _context;
        }

        public MachineInfo MachineInfo
        {
            get => _machineInfo;
        }

        public string Sender
        {
            get => _sender;
        }
    }
}
