/*
 * Immutable holder for a body's text, its MIME type and a BodyPosition, each stored as given.
 */
namespace Melmeto.Csua.Mac.Download
{
  internal sealed class RenderedBody
  {
    public RenderedBody(string content, string contentType, BodyPosition position)
    {
      Content = content;
      ContentType = contentType;
      Position = position;
    }

    public string Content
    {
      get;
    }

    public string ContentType
    {
      get;
    }

    public BodyPosition Position
    {
      get;
    }
  }
}
