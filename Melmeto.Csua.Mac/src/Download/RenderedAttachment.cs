/*
 * Immutable holder for one attachment's bytes, MIME type, content ID, name and inline flag. The
 * constructor stores each argument as given, keeping the caller's byte array reference.
 */
namespace Melmeto.Csua.Mac.Download
{
  internal sealed class RenderedAttachment
  {
    public RenderedAttachment(byte[] content, string contentType, string contentId, string name, bool inline)
    {
      Content = content;
      ContentType = contentType;
      ContentId = contentId;
      Name = name;
      Inline = inline;
    }

    public byte[] Content
    {
      get;
    }

    public string ContentId
    {
      get;
    }

    public string ContentType
    {
      get;
    }

    public bool Inline
    {
      get;
    }

    public string Name
    {
      get;
    }
  }
}
