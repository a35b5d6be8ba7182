/*
 * Declares contracts for controls bound to an AudioPlayer, for controls tied to a Context and for
 * controls that can resync their UI, plus a Left/Right side enum.
 */
using Ixnerix.Breezer.AudioKernel;
using Ixnerix.Breezer.Services;

namespace Ixnerix.Breezer.Controls
{
    internal interface IAudioPlayerBoundControl
    {
        AudioPlayer Player { get; }

        void RegisterSoundPlayer(AudioPlayer player);
    }

    internal interface IContextedControl
    {
        Context Context { get; }
    }

    internal interface ISynchronizableControl
    {
        void SyncUI();
    }

    public enum Side
    {
        Left = 0,
        Right = 1,
    }
}
