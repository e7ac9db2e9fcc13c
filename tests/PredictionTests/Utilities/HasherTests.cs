/*
 * Tests Hasher's versioned string encryption round trip, whole-file decryption, and the empty
 * results for unknown versions or empty text. It also tests how EncryptDecryptHelper reads the
 * version and data out of a project file's JSON container.
 */
using System.IO;
using System.Linq;
using Utilities;
using Xunit;

namespace PredictionTests.Utilities;

public class HasherTests
{
    private const string ProjectJson = "{\"ProjectName\":\"Arena\",\"Planes\":[\"p_1\",\"p_2\",\"p_10\"],\"Notes\":\"Söderhamn Hall, 25 m\"}";

    [Fact]
    public void ProjectData_RoundTripsThroughEncryption()
    {
        // Encryption reports version 1, and decrypting with either 1 or 0 restores the original
        // text.
        string encrypted = Hasher.EncryptStringData(ProjectJson, out int version);
        Assert.Equal(1, version);
        Assert.DoesNotContain("Arena", encrypted);
        Assert.Equal(ProjectJson, Hasher.DecryptStringData(encrypted, version));
        Assert.Equal(ProjectJson, Hasher.DecryptStringData(encrypted, 0));
    }

    [Fact]
    public void EncryptedFile_IsDecryptedWhole()
    {
        string path = Path.GetTempFileName();
        try
        {
            string text = string.Concat(Enumerable.Repeat(ProjectJson, 5));
            File.WriteAllBytes(path, Hasher.EncryptStringToBytes(text, out _));
            Assert.Equal(text, Hasher.GetDecryptedFileContent(path));
            // FilePathHelper.GetFileContent with true returns the same decrypted text as Hasher.
            Assert.Equal(text, FilePathHelper.GetFileContent(path, true));
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void UnknownVersionOrEmptyText_GiveNothing()
    {
        // Version 7 gives an empty string, and empty input encrypts to an empty string.
        Assert.Equal(string.Empty, Hasher.GetDecryptedData(new byte[16], 7));
        Assert.Equal(string.Empty, Hasher.EncryptStringData("", out _));
    }

    /// <summary>
    /// The version is read nested under ProjectData, from the key spelled "EncryptVesrion", or from
    /// the top-level "EncryptVersion". A file with none of these gives version 0 and empty data.
    /// </summary>
    [Theory]
    [InlineData("{\"ProjectData\":{\"EncryptVersion\":1,\"Data\":\"abc\"}}", 1, "abc")]
    [InlineData("{\"EncryptVesrion\":2,\"Data\":\"abc\"}", 2, "abc")]
    [InlineData("{\"EncryptVersion\":3,\"Data\":\"abc\"}", 3, "abc")]
    [InlineData("{\"Name\":\"plain\"}", 0, "")]
    public void ProjectFileContainer_GivesVersionAndData(string file, int version, string data)
    {
        Assert.Equal(version, EncryptDecryptHelper.GetEncryptVersion(file));
        Assert.Equal(data, EncryptDecryptHelper.GetEncryptedData(file));
    }
}
