namespace Melmeto.Csua.Mac.Download
{
  /// <summary>
  /// All values are stored as given. Content holds the same array passed in, so later writes to
  /// that array show up here.
  /// </summary>
  internal sealed class RenderedAttachment
  {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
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
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get;
    }

    public string ContentId
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get;
    }

    public string ContentType
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get;
    }

    public bool Inline
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get;
    }

    public string Name
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get;
    }
  }
}
