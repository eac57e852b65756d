/*
 * Stores SaveData objects as encrypted, binary-serialized files in the same application-data
 * folder as the settings. The static constructor derives the key and IV once from a built-in
 * password with PBKDF2, and both loading and saving use that pair, so a file opens only with the
 * same password, salt and iteration count. Loading passes deserialization through SaveDataBinder,
 * which accepts only SaveData and the array and DateTime types it holds. Helpers create new saves
 * and check whether a world's stages are cleared or fully collected.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using umw;
using FENNOVEL;
using System.Windows.Forms;

namespace FENNOVEL
{
    static class SaveDataManager
    {
        /// <summary>
        /// key and IV are set only in the static constructor and reused for every file.
        /// </summary>
        static byte[] key;
        static byte[] IV;
        public static string SettingFileDirectory;

        /// <summary>
        /// クラスの初期化の時に平文の暗号化キーを生成する
        /// </summary>
        static SaveDataManager()
        {
            SettingFileDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\LANLETIX BOX";
            string PlainKey = "SAVE_DATA_PASSWORD_PLACEHOLDER";
            RijndaelManaged rijndael = new RijndaelManaged();
            // RijndaelManaged defaults to 256-bit keys and 128-bit blocks, so this derives 32 key
            // bytes and 16 IV bytes.
            GenerateKeyFromPassword(PlainKey, rijndael.KeySize, out key, rijndael.BlockSize, out IV);


        }
        /// <summary>
        /// 暗号化キーを生成する
        /// </summary>
        /// <param name="password"></param>
        /// <param name="keySize"></param>
        /// <param name="key"></param>
        /// <param name="blockSize"></param>
        /// <param name="iv"></param>
        private static void GenerateKeyFromPassword(string password, int keySize, out byte[] key, int blockSize, out byte[] iv)
        {
            // With a fixed salt the same password always yields the same key and IV.
            var salt = System.Text.Encoding.UTF8.GetBytes("saltは必ず8バイト以上");
            var rfc2898 = new Rfc2898DeriveBytes(password, salt);
            rfc2898.IterationCount = 1000;
            // Successive GetBytes calls continue one output stream, so the IV is the 16 bytes that
            // follow the 32 key bytes, not a repeat of them.
            key = rfc2898.GetBytes(keySize / 8);
            iv = rfc2898.GetBytes(blockSize / 8);
        }
        /// <summary>
        /// セーブデータの初期化ほぼインスタンス側でやるメソッドと同じ
        /// </summary>
        /// <param name="s"></param>
        public static void Init(SaveData s)
        {
            s.Init();
        }
        /// <summary>
        /// 新しいセーブデータを生成し初期化メソッドを呼び出し、作成したセーブデータインスタンスを返す
        /// </summary>
        /// <returns></returns>
        public static SaveData CreateNewSaveData()
        {
            SaveData s = new SaveData();
            Init(s);


            s.SetStageClearFlag(1, 1, false);

            return s;
        }
        /// <summary>
        /// name名のセーブデータをデシリアライズし返す
        /// もし読み込みに失敗したらメッセージを表示し、null値を返す
        /// </summary>
        /// <param name="name">セーブデータのファイル名</param>
        /// <returns></returns>
        public static SaveData LoadSaveData(string name)
        {
            // A missing file returns null without showing a message.
            if (!File.Exists(SettingFileDirectory + "/" + name))
                return null;
            Object obj = null;
            using (SymmetricAlgorithm algorithm = new RijndaelManaged())
            {
                //逆シリアル化簡単化
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                // Any type outside the binder's list throws a SerializationException inside
                // Deserialize. The catch below turns it into the damaged-file message and a null
                // result.
                binaryFormatter.Binder = new SaveDataBinder();
                //RijndaelManagedの設定
                algorithm.Padding = PaddingMode.Zeros;

                //DecriptorRfc2898Deriveのインスタンス
                ICryptoTransform decrypter = algorithm.CreateDecryptor(key, IV);
                //ファイルストリームの設定
                using (FileStream afilestream = new FileStream(SettingFileDirectory + "/" + name, FileMode.Open))
                {
                    using (CryptoStream cryptoStream = new CryptoStream(afilestream, decrypter, CryptoStreamMode.Read))
                    {
                        try
                        {
                            // If this throws, obj stays null.
                            obj = binaryFormatter.Deserialize(cryptoStream);
                        }
                        catch
                        {

                            // Tells the user that the named file is damaged and could not be
                            // opened.
                            MessageBox.Show(name + "は破損しているため開けませんでした");
                        }
                    }
                }
            }
            // Returns null when deserialization failed.
            return (SaveData)obj;
        }

        /// <summary>
        /// セーブデータのインスタンスをシリアライズしてファイルにする。
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="name"></param>
        public static void SaveSaveData(SaveData obj, string name)
        {
            // The timestamp is set before serializing, so the file records when it was written.
            obj.SaveTime = DateTime.Now;
            SymmetricAlgorithm algorithm = new RijndaelManaged();
            ICryptoTransform encryptor = algorithm.CreateEncryptor(key, IV);
            try
            {
                Directory.CreateDirectory(SettingFileDirectory + "/");
            }
            catch
            {
            }
            // FileMode.Create replaces any existing save with the same name.
            FileStream fileStream = new FileStream(SettingFileDirectory + "/" + name, FileMode.Create, FileAccess.Write);
            BinaryFormatter formatter = new BinaryFormatter();
            CryptoStream cryptoStream = new CryptoStream(fileStream, encryptor, CryptoStreamMode.Write);

            formatter.Serialize(cryptoStream, obj);

            // Closing the CryptoStream first writes the final padded block. The file stream is
            // closed after it, so no encrypted data is lost.
            cryptoStream.Close();
            fileStream.Close();
            algorithm.Clear();
        }

        /// <summary>
        /// 現在使っているセーブデータをシリアライズしてファイルにする
        /// </summary>
        public static void SaveCurrentSaveData()
        {
            // Writes Common's current save under Common's current file name.
            SaveSaveData(Common.CurrentSaveData, Common.CurrentSaveFileName);
        }

        /// <summary>
        /// ワールドがクリアされているときにはtrueを初期ではfalse
        /// world0を渡して呼び出している場合はtrueを返す
        /// </summary>
        /// <param name="Save"></param>
        /// <param name="World"></param>
        /// <returns></returns>
        public static bool IsWorldCleared(SaveData Save, int World)
        {
            // World 0 always reports cleared.
            if (World == 0) return true;
            bool ret = true;
            // Checks stages 1 to 6 of the 1-based world. The first stage not cleared stops the
            // loop with false.
            for (int i = 1; i < 7; ++i)
            {
                if (!Save.IsStageCleared(World, i))
                {
                    ret = false;
                    break;
                }
            }
            return ret;
        }
        public static bool IsWorldCleared(SaveData Save, Common.WorldList world)
        {
            // Adds 1 to turn the enum value into the 1-based number that the int overload expects.
            return IsWorldCleared(Save, (int)world + 1);
        }
        public static bool IsWorldCompleteCollectionItem(SaveData Save, Common.WorldList world)
        {
            // Stages 1 to 7 must each have at least 30 items; the first stage below 30 returns
            // false.
            for (int i = 0; i < 7; ++i)
            {
                if (Save.GetStageCollectedItems((int)world + 1, i + 1) < 30)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// セーブデータの逆シリアル化で許可する型だけを通す
    /// </summary>
    sealed class SaveDataBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Finds the type from the names stored in the stream. If it cannot be found, type is
            // null, matches nothing, and the exception below follows.
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == typeof(SaveData) || type == typeof(DateTime)
                || type == typeof(bool[][]) || type == typeof(int[][]) || type == typeof(uint[][])
                || type == typeof(bool[]) || type == typeof(int[]) || type == typeof(uint[]))
                return type;
            // Throwing here stops deserialization of the whole file.
            throw new SerializationException(typeName);
        }
    }
}
