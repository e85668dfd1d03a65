/*
 * Checks the configuration wrapper and the password encoding. ConfigControl reads settings from
 * the config file beside the calling assembly, and SetKey writes a temp config whose changes
 * survive reopening it. PWencryption is shown to be deterministic and sensitive to both of its
 * inputs. Decrypting its output with AES parameters derived from the password returns the user
 * name.
 */
using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using GeneralControls;
using GeneralControls.ConfigurationControl;
using GeneralControls.Security;
using Xunit;

namespace PCTrans.Tests
{
    /// <summary>
    /// GeneralControls: settings of the caller's own .config, password encoding.
    /// (Users is tested on the store's usersLogin.xml in InfrastructureTests; UNCPath needs WMI, Windows only.)
    /// </summary>
    public class GeneralControlsTests
    {
        /// <summary>ConfigControl on a config file of choice, as AppConfigControl and WebConfigControl hand theirs to SetConfig.</summary>
        private class FileConfigControl : ConfigControl
        {
            public FileConfigControl(string file)
            {
                // Opens the given file directly as an exe configuration, so ConfigControl can be
                // pointed at a temp file instead of an assembly's own config.
                SetConfig(ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = file }, ConfigurationUserLevel.None));
            }
        }

        [Fact]
        public void AppConfigControlReadsTheConfigOfTheCallersAssembly()
        {
            // GeneralControls.dll.config lies beside GeneralControls.dll in the test output
            AppConfigControl config = new AppConfigControl(new ChangedDataType());
            // GetRunningPath is the folder of GeneralControls.dll with a trailing separator, so an
            // absolute setting is that folder followed directly by the stored relative value.
            string folder = Path.GetDirectoryName(typeof(ChangedDataType).Assembly.Location) + Path.DirectorySeparatorChar;

            Assert.Equal(folder, config.GetRunningPath);
            Assert.Equal("Grids/nlgeo2018.xml", config.GetRelativeSetting("RD18NAP_V1"));
            Assert.Equal(folder + "Grids/nlgeo2018.xml", config.GetAbsoluteSetting("RD18NAP_V1"));
            Assert.Equal("/srv/pctrans", config.Settings["DataSetDirectory"]);
            // An unknown key returns an error string rather than throwing.
            Assert.Equal("<error>Key_Not_Found</error>", config.GetRelativeSetting("NoSuchKey"));
        }

        [Fact]
        public void SetKeyAddsOrUpdatesAKeyAndSavesTheFile()
        {
            string file = Path.GetTempFileName();
            try
            {
                // A minimal appSettings section holding one existing key with an empty value.
                File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings><add key=\"DataSetDirectory\" value=\"\" /></appSettings></configuration>");
                FileConfigControl config = new FileConfigControl(file);
                // SetKey updates a key that exists and adds one that does not. Both values are
                // there after the file is reopened, so each call saves the file.
                config.SetKey("DataSetDirectory", "/srv/pctrans");
                config.SetKey("HelpViewer", "viewer");

                FileConfigControl reread = new FileConfigControl(file);
                Assert.Equal("/srv/pctrans", reread.GetRelativeSetting("DataSetDirectory"));
                Assert.Equal("viewer", reread.GetRelativeSetting("HelpViewer"));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void PasswordEncodingIsTheUserNameEncryptedUnderThePassword()
        {
            // Deterministic: the same user name and password always give the same string, while a
            // change in the password's case or in the user name gives another.
            string stored = PWencryption.Encrypt("admin", "secret");
            Assert.Equal(stored, PWencryption.Encrypt("admin", "secret"));
            Assert.NotEqual(stored, PWencryption.Encrypt("admin", "Secret"));
            Assert.NotEqual(stored, PWencryption.Encrypt("bob", "secret"));

            // AES-256-CBC, key and IV from PasswordDeriveBytes(password, salt 01..0D): the user name comes back
#pragma warning disable SYSLIB0041
            PasswordDeriveBytes derived = new PasswordDeriveBytes("secret", new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13 });
#pragma warning restore SYSLIB0041
            using (Aes aes = Aes.Create())
            {
                // Successive GetBytes calls on one PasswordDeriveBytes continue its output, so the
                // IV is the 16 bytes that follow the 32-byte key, and taking them in this order
                // matters.
                aes.Key = derived.GetBytes(32);
                aes.IV = derived.GetBytes(16);
                byte[] cipher = Convert.FromBase64String(stored);
                // The stored value is the Base64 of the ciphertext, and the plaintext is UTF-16
                // (Encoding.Unicode).
                Assert.Equal("admin", Encoding.Unicode.GetString(aes.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length)));
            }
        }
    }
}
