/*
 * Checks the save format through the calls the save path uses: GameSaveData is serialised to bytes
 * and encrypted with false as the second argument, then the steps are reversed. One test sends a
 * sample save through the round trip and checks its fields; the other changes a byte of the
 * encrypted file and expects decryption to throw.
 */
using System;
using System.Security.Cryptography;
using EncryptionRelated;
using InventoryRelated;
using SaveLoadRelated;
using Xunit;

namespace Game.Tests
{
    /// <summary>The save file's format, through the game's own save path (as GameSaveManager writes and reads it).</summary>
    public class SaveFileTests
    {
        static GameSaveData Sample()
        {
            var data = new GameSaveData();
            data.InitSaveData(40);
            data.playerCoin = 1234;
            data.eventStatusList[30] = 10;
            data.eventStatusList[3] = 5;
            data.ownedItemElemList = new[] { new SaveItemElement { itemId = 7, itemCount = 2, LastAcquiredXday = 3 } };
            return data;
        }

        [Fact]
        public void SaveDataComesBackEqualThroughSerialiseAndEncrypt()
        {
            byte[] file = EncryptionHelper.EncryptByteToByte(EncryptionHelper.SerializeToByte(Sample()), false);

            GameSaveData back = EncryptionHelper.DeserializeFromByte<GameSaveData>(EncryptionHelper.DecryptByteToByte(file, false));

            Assert.Equal(1234, back.playerCoin);
            Assert.Equal(10, back.eventStatusList[30]);
            Assert.Equal(5, back.eventStatusList[3]);
            // Slots the sample never sets are expected back as -1 (event 0) and DateTime.MinValue
            // (action time 6).
            Assert.Equal(-1, back.eventStatusList[0]);
            Assert.Equal(7, back.ownedItemElemList[0].itemId);
            Assert.Equal(2, back.ownedItemElemList[0].itemCount);
            Assert.Equal(DateTime.MinValue, back.lastActionTimes[6]);
        }

        [Fact]
        public void TamperedSaveFileFailsToDecrypt()
        {
            byte[] file = EncryptionHelper.EncryptByteToByte(EncryptionHelper.SerializeToByte(Sample()), false);
            // XOR with 0x5A changes the last byte whatever its value, so the file no longer
            // matches what was encrypted.
            file[file.Length - 1] ^= 0x5A;

            Assert.ThrowsAny<CryptographicException>(() => EncryptionHelper.DecryptByteToByte(file, false));
        }
    }
}
