// Stand-in for DOTween's namespace DG.Tweening (Demigiant). Not DOTween: the game only has `using DG.Tweening;` and
// calls nothing of it, so the namespace holds a placeholder.
namespace DG.Tweening
{
    internal static class Placeholder { }
}
