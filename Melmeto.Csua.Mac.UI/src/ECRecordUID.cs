/*
 * Defines an NSCoding record identifier, registered with the Objective-C runtime as ECRecordUID,
 * that holds a data source spec and a long record id. The decoding constructor reads both values
 * under fixed coder keys, and EncodeTo writes them back under the same keys.
 */
using Foundation;

namespace Melmeto.Csua.Mac.UI
{
    [Register("OlxRecordUID")]
    public abstract class OlxRecordUID : NSCoding, INSSecureCoding
    {
        protected OlxRecordUID()
        {
        }
    }

    [Register("ECRecordUID")]
    public class ECRecordUID : OlxRecordUID
    {
        private const string DataSourceSpecKey = "ECRecuirdUIDArchiveDataSourceSpecKey";
        private const string RecordIdKey = "ECRecordUIDArchiveRecordUIDKey";

        // ReSharper disable once InconsistentNaming
        private string m_dataSourceSpec;
        // ReSharper disable once InconsistentNaming
        private long m_recordId;

        public ECRecordUID()
        {
        }

        /// <summary>
        /// The runtime calls this when unarchiving. A missing spec key leaves the spec null, and a
        /// missing id decodes as 0.
        /// </summary>
        [Export("initWithCoder:")]
        public ECRecordUID(NSCoder decoder)
        {
            m_dataSourceSpec = decoder.DecodeObject(DataSourceSpecKey)?.ToString();
            m_recordId = decoder.DecodeLong(RecordIdKey);
        }

        [Export("supportsSecureCoding")]
        public static bool SupportsSecureCoding => true;

        public string DataSourceSpec
        {
            get => m_dataSourceSpec;
            set => m_dataSourceSpec = value;
        }

        public long RecordId
        {
            get => m_recordId;
            set => m_recordId = value;
        }

        /// <summary>
        /// These keys must match the ones the decoding constructor reads, or a round trip loses the
        /// values.
        /// </summary>
        public override void EncodeTo(NSCoder encoder)
        {
            encoder.Encode(new NSString(m_dataSourceSpec), DataSourceSpecKey);
            encoder.Encode(m_recordId, RecordIdKey);
        }
    }
}
