/*
 * Stores one boolean flag per identifier, using BinaryFormatter on a file named after the
 * identifier under Unity's persistent data path. A missing file reads as false. Reading accepts
 * only a serialized bool and rejects any other type in the stream.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace FirstUseIndicator {
    public class FirstUseInticatorStorage
    {
        public readonly string identifier;
        
        public FirstUseInticatorStorage(string identifier)
        {
            this.identifier = identifier;
        }

        
        private string GetDataPath()
        {
            // The identifier is used as the file name exactly as given.
            return Application.persistentDataPath + "/" + identifier;
        }

        public bool ReadIsValidated()
        {
            return ReadIsValidated(GetDataPath());
        }

        public void WriteIsValidated(bool validated)
        {
            WriteIsValidated(GetDataPath(), validated);
        }


        static bool ReadIsValidated(string dataPath)
        {
            // Reading before any write returns false instead of throwing.
            if (File.Exists(dataPath))
            {
                using (FileStream file = File.OpenRead(dataPath))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    // The binder lets only System.Boolean be resolved, and any other type name
                    // raises SerializationException from Deserialize.
                    bf.Binder = new BooleanOnlyBinder();
                    return (bool) bf.Deserialize(file);
                }    
            }
            return false;
        }


        static void WriteIsValidated(string dataPath, bool validated)
        {
            // File.Create truncates an existing file, so each write replaces the previous flag.
            using (FileStream file = File.Create(dataPath))
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(file, validated);
            }
        }

        private sealed class BooleanOnlyBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(bool).FullName)
                {
                    return typeof(bool);
                }
                throw new SerializationException("Unexpected type in stored data: " + typeName);
            }
        }
    }
}
