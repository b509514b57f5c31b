/*
 * Names three positions, numbered 0 to 2 in order: above, between and below.
 */
namespace Melmeto.Csua.Mac.Download
{
    enum BodyPosition
    {
        Above = 0,
        Between = 1,
        Below = 2
    }
}
