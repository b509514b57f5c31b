namespace Melmeto.Csua.Mac.Download
{
  /// <summary>
  /// Rendered signature text with its content type and placement. The content is held as a string,
  /// unlike attachment bytes.
  /// </summary>
  internal sealed class RenderedBody
  {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public RenderedBody(string content, string contentType, BodyPosition position)
    {
      Content = content;
      ContentType = contentType;
      Position = position;
    }

    public string Content
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get;
    }

    public string ContentType
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get;
    }

    public BodyPosition Position
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get;
    }
  }
}
