using System;
using System.Text;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Security.Principal;

namespace Ixnerix.Shared.Licensing
{
    internal sealed class FileManager
    {
        #region Variables, Keys, and Such

        // This byte array is used for our
        // triple-DES symmetric encryption,
        // which encrypts the stored license data.
        private static byte[] _byteKey = { (byte)1, (byte)2, (byte)3, (byte)4, (byte)5, (byte)6, (byte)7, (byte)8, (byte)9, (byte)10, (byte)11, (byte)12, (byte)13, (byte)14, (byte)15, (byte)16, (byte)17, (byte)18, (byte)19, (byte)20, (byte)21, (byte)22, (byte)23, (byte)24 };

        // This byte array holds our 3DES initialization
        // vector.  Note that this has to be the same for
        // both encryption and decryption.
        private static byte[] _byteInitVec = { (byte)3, (byte)9, (byte)4, (byte)7, (byte)2, (byte)1, (byte)77, (byte)33 };

        // This string holds the folder of the mirrored copy
        // of the data saved to isolated storage.
        private static string _TimerPath = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "fairhaven.dat")).FullName;
        private static byte[] entropy = {9, 8, 7, 6, 5};

        #endregion


        #region Methods

        internal static string EncryptString(string param, string key)
        {
            return SSTCryptographer.Encrypt(param, key);
        }

        // This method reads and decrypts the contents of a file
        // in isolated storage, using Triple-DES.
        internal static byte[] ReadEncryptedFile(string path)
        {
            IsolatedStorageFileStream theFile;
            int i;
            IsolatedStorageFile store = GetStore();

            byte[] crDat = new byte[32];

            // check if the file exists
            if (!LicenseFileExists(path))
            {
                throw new ApplicationException("Couldn't Access File");
            }

            try
            {
                using (theFile = new IsolatedStorageFileStream(path, FileMode.Open, store))
                {
                    if (theFile.Length == 0)
                    {
                        return new byte[0];
                    }

                    CryptoStream cStream;
                    TripleDES TDESalg = new TripleDESCryptoServiceProvider();

                    cStream = new CryptoStream(theFile, TDESalg.CreateDecryptor(_byteKey, _byteInitVec), CryptoStreamMode.Read);

                    crDat = new byte[theFile.Length];

                    // Read the encrypted value out and store it in crDat
                    // with the length of the value in the file.
                    for (i = 0; i < theFile.Length; i++)
                    {
                        crDat[i] = (byte)cStream.ReadByte();


                        // We found the null terminator, so let's get
                        // out of this read loop!
                        if (crDat[i] == (byte)0)
                        {
                            break;
                        }
                    }

                    // Make sure to close up and clean up.  Otherwise,
                    // the file might get locked
                    cStream.Close();
                }
            }
            catch (CryptographicException )
            {
                throw;
            }
            catch
            {
                throw;
            }
            finally
            {
                store.Dispose();
            }

            return crDat;
        }


        // This method reads the license data from isolated storage
        // and compares it with the mirrored copy on disk, using
        // Triple-DES for both.
        internal static string ReadLicenseFile(string path)
        {
            IsolatedStorageFileStream theFile;
            int i;
            IsolatedStorageFile store = GetStore();

            var crDat = new StringBuilder();
            var fdDat = new StringBuilder();

            // check if the file exists
            if (!LicenseFileExists(path))
                return string.Empty;

            try
            {
                TripleDES TDESalg = new TripleDESCryptoServiceProvider();

                using (theFile = new IsolatedStorageFileStream(path, FileMode.Open, store))
                {
                    if (theFile.Length == 0)
                    {
                        return string.Empty;
                    }

                    using (CryptoStream cStream = new CryptoStream(theFile, TDESalg.CreateDecryptor(_byteKey, _byteInitVec), CryptoStreamMode.Read))
                    {
                        // Read the encrypted value out and store it in crDat
                        // with the length of the value in the file.
                        for (i = 0; i < theFile.Length; i++)
                        {
                            int value = cStream.ReadByte();

                            // We found the null terminator, so let's get
                            // out of this read loop!
                            if (value == 0)
                            {
                                break;
                            }

                            crDat.Append(Convert.ToChar(value));
                        }

                        // Make sure to close up and clean up.  Otherwise,
                        // the file might get locked
                        cStream.Close();
                    }
                }

                String filepath = Path.Combine(_TimerPath, path);

                using (var fs = File.OpenRead(filepath))
                using (CryptoStream cStream = new CryptoStream(fs, TDESalg.CreateDecryptor(_byteKey, _byteInitVec), CryptoStreamMode.Read))
                {
                    // Read the encrypted value out and store it in fdDat
                    // with the length of the value in the file.
                    for (i = 0; i < fs.Length; i++)
                    {
                        int value = cStream.ReadByte();

                        // We found the null terminator, so let's get
                        // out of this read loop!
                        if (value == 0)
                        {
                            break;
                        }

                        fdDat.Append(Convert.ToChar(value));
                    }

                    // Make sure to close up and clean up.  Otherwise,
                    // the file might get locked
                    cStream.Close();
                }


                // compare
                string istrDat = crDat.ToString();
                string fileStrDat = fdDat.ToString();

                if (fileStrDat != istrDat)
                {
                    throw new CryptographicException("Possibly someone tempered with license data ");
                }
            }
            catch (System.IO.FileNotFoundException )
            {
                if (MessageBox.Show("The application wants us to generate the required files..would that be okay", "Unable to generate files", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                {
                    var f = new ActivationDialog();
                    f.ShowDialog();
                }
                throw new ApplicationException();

            }
            catch (CryptographicException)
            {
                if (MessageBox.Show("The application wants you to re-activate the software..would that be okay?", "Unable to generate files", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                {
                    var f = new ActivationDialog();
                    f.ShowDialog();
                }
                throw new ApplicationException();
            }
            finally
            {
                store.Dispose();
            }

            return crDat.ToString();
        }


        // This method saves the license data to isolated storage
        // and to a mirrored copy on disk, using Triple-DES.
        internal static void WriteLicenseFile(string path, string param)
        {
            IsolatedStorageFile store = GetStore();
            IsolatedStorageFileStream theFile;

            byte[] myDate = System.Text.Encoding.ASCII.GetBytes(param);

            TripleDES TDESalg = new TripleDESCryptoServiceProvider();

            try
            {
                using (theFile = new IsolatedStorageFileStream(path, FileMode.Create, store))
                {
                    CryptoStream cStream = new CryptoStream(theFile, TDESalg.CreateEncryptor(_byteKey, _byteInitVec), CryptoStreamMode.Write);

                    cStream.Write(myDate, 0, myDate.Length);

                    cStream.WriteByte((byte)0);

                    // Make sure to clean up lest the file stay locked
                    cStream.Close();
                }
            }
            finally
            {
                store.Dispose();
            }



            // store the data in the folder too

            String filepath = Path.Combine(_TimerPath, path);
            if (File.Exists(filepath))
                File.Delete(filepath);

            var x = Path.GetTempFileName();
            x = Path.ChangeExtension(x, ".txt");
            File.WriteAllText(x, DateTime.Now.ToString(@"MMMM, dd yyy hh:mm"));

            for (int i = 0; i < 10; i++)
                File.AppendAllText(x, "..();" + DateTime.Now);

            File.Delete(x);

            var fs2 = File.OpenWrite(filepath);
            CryptoStream cStream2 = new CryptoStream(fs2, TDESalg.CreateEncryptor(_byteKey, _byteInitVec), CryptoStreamMode.Write);
            cStream2.Write(myDate, 0, myDate.Length);
            cStream2.WriteByte((byte)0);

            // Make sure to clean up lest the file stay locked
            cStream2.Close();

            byte[] data = System.Text.Encoding.UTF8.GetBytes(string.Format("File: {0}, Data: {1}", path, param));

            ProtectedWrite(data);
        }

        private static byte[] ProtectedWrite(byte[] toWrite)
        {
            byte[] toStore = null;

            try
            {
                toStore = ProtectedData.Protect(toWrite, entropy, DataProtectionScope.LocalMachine);
            }
            catch
            {
                throw;
            }

            return toStore;
        }

        private static byte[] ProtectedRead(byte[] toRead)
        {
            byte[] toread = null;

            try
            {
                toread = ProtectedData.Unprotect(toRead, entropy, DataProtectionScope.LocalMachine);

            }
            catch
            {
                throw;
            }

            return toread;
        }

        internal static bool LicenseFileExists(string path)
        {
            DateTime date = DateTime.Now;
            String filepath = Path.ChangeExtension(Path.GetTempFileName(), ".txt");

            string fileData = filepath;

            File.WriteAllText(fileData, date.ToString(@"MMMM, dd yyy hh:mm"));
            for (int i = 0; i < 10; i++)
                File.AppendAllText(filepath, "..();" + DateTime.Now);

            File.Delete(filepath);

            IsolatedStorageFile store = GetStore();
            path = Path.GetFileName(path);
            if (store.GetFileNames(path).Length == 1)
                return true;
            else return false;
        }

        internal static void DeleteLicenseFile(string path)
        {
            IsolatedStorageFile store = GetStore();

            // delete if exists
            if (LicenseFileExists(path))
            {
                store.DeleteFile(path);
            }


            // also delete the copy in the folder

            String filepath = Path.Combine(_TimerPath, path);
            if (File.Exists(filepath))
                File.Delete(filepath);

            var x = Path.GetTempFileName();
            x = Path.ChangeExtension(x, ".txt");
            File.WriteAllText(x, DateTime.Now.ToString(@"MMMM, dd yyy hh:mm"));

            for (int i = 0; i < 10; i++)
                File.AppendAllText(x, "..();" + DateTime.Now);

            File.Delete(x);
        }

        internal static IsolatedStorageFile GetStore()
        {
            var store = IsolatedStorageFile.GetMachineStoreForAssembly();

            string x = Path.GetTempFileName();
            x = Path.ChangeExtension(x, ".txt");
            File.WriteAllText(x, DateTime.Now.ToString(@"MMMM, dd yyy hh:mm"));

            for (int i = 0; i < 10; i++)
                File.AppendAllText(x, "..();" + DateTime.Now);
            
            File.Delete(x);

            return store;
        }

        internal static string GetTimerFilePath()
        {
            String filepath = Path.Combine(_TimerPath, License.TimerFilename);

            try
            {
                string temp2 = Path.GetTempFileName();
                temp2 = Path.ChangeExtension(temp2, ".txt");
                File.WriteAllText(temp2, DateTime.Now.ToString(@"MMMM, dd yyy hh:mm"));
            }
            catch (Exception )
            {

            }

            return filepath;
        }

        internal static void CopyToTimerFile(string filepath)
        {
            String trialpath = GetTimerFilePath();
            if (TimerFileExists())
                File.Delete(trialpath);

            // just save the file..

            File.Copy(filepath, trialpath);
        }

        internal static void ResetTimerFile(string filepath)
        {
            String trialpath = GetTimerFilePath();
            if (TimerFileExists())
                File.Delete(trialpath);
        }

        internal static bool TimerFileExists()
        {
            string trialpath = GetTimerFilePath();

            return File.Exists(trialpath);
        }

        internal static string ReadTimerFile()
        {
            return File.ReadAllText(GetTimerFilePath());
        }

        #endregion
    }
}
