using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Common
{
    /// <summary>
    /// 实体存取: keeps a [Serializable] object in a file and reads it back.
    /// </summary>
    public class EntityHelper
    {
        public void SaveEntity(object entity, string path)
        {
            using (FileStream fs = new FileStream(path, FileMode.Create))
            {
                new BinaryFormatter().Serialize(fs, entity);
            }
        }

        /// <summary>
        /// The object kept in the file, or null when there is no file.
        /// </summary>
        public object GetEntity(string path)
        {
            if (!File.Exists(path)) return null;
            using (FileStream fs = new FileStream(path, FileMode.Open))
            {
                return new BinaryFormatter().Deserialize(fs);
            }
        }
    }
}
