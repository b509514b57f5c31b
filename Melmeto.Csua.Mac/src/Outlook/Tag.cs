/*
 * Gives names to fixed 32-bit values: record and signature tags, outer attachment tags, and a
 * group of inner attachment tags. Each value is distinct, so casting a raw integer back to Tag
 * finds at most one member.
 */
namespace Melmeto.Csua.Mac.Outlook
{
    enum Tag
    {
        RecordId = 0x03000000,
        DefaultNew = 0x0300012e,
        DefaultReply = 0x0300012f,
        AttachmentTable = 0x0d000137,
        Name = 0x1f000139,
        Html = 0x1f00013a,
        Version = 0x20000014,
        VersionTable = 0x20000015,
        ModifiedTime = 0x4d000004,
        AttachmentOuterMacType = 0x03000148,
        AttachmentOuterMacCreator = 0x03000149,
        AttachmentOuterFlags = 0x0b00015c,
        AttachmentDetails = 0x0d000133,
        
        /// <summary>
        /// These tags reuse the low numbers 1 to 5 under different high bytes, such as
        /// AttachmentInnerInt1 at 0x03000001 and AttachmentInnerFileName1 at 0x1f000001, so only
        /// the full 32-bit value tells them apart.
        /// </summary>
        AttachmentInnerShort1 = 0x02000001,
        AttachmentInnerShort2 = 0x02000002,
        AttachmentInnerShort3 = 0x02000003,
        AttachmentInnerShort4 = 0x02000004,
        AttachmentInnerInt1 = 0x03000001,
        AttachmentInnerInt2 = 0x03000002,
        AttachmentInnerContentSize = 0x03000003,
        AttachmentInnerMacCreator = 0x03000004,
        AttachmentInnerMacType = 0x03000005,
        AttachmentInnerMediaType = 0x1e000001,
        AttachmentInnerContentId = 0x1e000004,
        AttachmentInnerFileName1 = 0x1f000001,
        AttachmentInnerFileName2 = 0x1f000002,
        AttachmentOuterBlockId = 0x1400012c,
        AttachmentOuterUniformTypeIdentifier = 0x1e00013e,
        AttachmentOuterMediaType = 0x1e00013f,
        AttachmentOuterContentId = 0x1e000140,
        AttachmentOuterGuid = 0x1e000151,
        AttachmentOuterFileName = 0x1f000134,
        
        
    }

}
