/*
 * Integer codes that pick a sound effect for SoundEfxManager.PlaySoundEfx, as with the
 * close-window sound in the blog animation. The codes run from 0 to 15 without gaps. Because they
 * are const ints, each value is copied into calling code at compile time, so renumbering means
 * rebuilding every user.
 */
using UnityEngine;

namespace SoundRelated
{
    public static class SoundEfxCode
    {
        public const int OpenWindow = 0;
        public const int CloseWindow = 1;
        public const int CollectCoin = 2;
        public const int BuyItem = 3;
        public const int CoinNumChanging = 4;
        public const int DlgClick = 5;
        public const int InsufficientFund = 6;
        public const int OpenGate = 7;
        public const int DlgTyping = 8;
        public const int StartGame = 9;
        public const int OnUnpackDone = 10;
        public const int Unpacking = 11;
        public const int FogPoof = 12;
        public const int FootStep = 13;
        public const int OpenSecondaryWindow = 14;
        public const int CloseSecondaryWindow = 15;
    }
}
