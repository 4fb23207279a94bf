/*
 * Single shared store of named message templates, kept in an XML file under the application's
 * settings path. The constructor loads the file once. RemoveMessage, UpdateMessage and
 * RenameMessage edit the in-memory list, set its Dirty flag and drop the cached name list, and
 * nothing reaches disk until SaveMessageStore runs. Names stay unique because UpdateMessage first
 * removes any message of the same name, and RenameMessage refuses a name already present. Messages
 * are cloned on the way in and on the way out, so callers never hold the stored objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Model.FreeFormMessages
{
    public class MessageStoreManager
    {
        private static MessageStoreManager _instance;
        private static object _instanceLock = new object();

        public static MessageStoreManager Instance
        {
            get
            {
                // The second null check inside the lock stops a thread that was waiting for the
                // lock from building another instance after the first one has been set.
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new MessageStoreManager();

                        }
                    }
                }

                return _instance;
            }
        }

        private readonly string _messageStorePath;
        /// <summary>
        /// Cached message names, where null means stale. Each edit sets it to null so the next
        /// MessageNames call rebuilds it from the store.
        /// </summary>
        private List<String> _messageNames;
        private readonly MessageStore _messageStore;

        private MessageStoreManager()
        {
            _messageStorePath = App.SettingPath("TestClientMessages.xml", App.ApplicationName);
            _messageStore = OpenStore(_messageStorePath);
        }

        public MessageStore OpenStore(string path)
        {
            try
            {

                // A missing file is not an error and yields an empty store; a read or parse
                // failure is logged and also yields an empty store.
                if (File.Exists(path))
                {
                    using (Stream stream = File.Open(path, FileMode.Open, FileAccess.Read))
                    {
                        XmlSerializer deserializer = new XmlSerializer(typeof(MessageStore));
                        MessageStore retVal = (MessageStore)deserializer.Deserialize(stream);
                        // A freshly loaded store starts unmodified, so IsDirty stays false until
                        // the first edit.
                        retVal.Dirty = false;

                        return retVal;
                    }
                }

                return new MessageStore();
            }
            catch (Exception exception)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(6), "Error Loading Message Store", exception, null, path);
            }

            return new MessageStore();
        }

        public bool SaveMessageStore()
        {
            return SaveStore(_messageStore, _messageStorePath);
        }

        private bool SaveStore(MessageStore messageStore, string path)
        {
            try
            {
                string dir = Path.GetDirectoryName(path);

                // A path with no directory part is refused without writing anything.
                if (string.IsNullOrEmpty(dir))
                    return false;

                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // FileMode.Create truncates an existing file, so each save rewrites the whole
                // store.
                using (Stream stream = File.Open(path, FileMode.Create, FileAccess.ReadWrite))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(MessageStore));
                    serializer.Serialize(stream, messageStore);
                }

                // Dirty is cleared only after the write completes; on failure it stays set and
                // false is returned.
                messageStore.Dirty = false;
            }
            catch (Exception exception)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(9), "Error Saving Message Store", exception, null, path);

                return false;
            }

            return true;
        }

        public bool RemoveMessage(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                EventLogManager.DefaultLogger.RecordWarning(Logging.EventGroupId(9), "Invalid Name", "name cannot be null or empty");
                return false;
            }

            if (MessageNames().Contains(name))
            {
                MessageBase item = _messageStore.Messages.First(n => n.MessageName == name);
                _messageStore.Messages.Remove(item);
                _messageStore.Dirty = true;
                _messageNames = null;

                return true;
            }

            EventLogManager.DefaultLogger.RecordWarning(Logging.EventGroupId(9), "Invalid Name", "name does not exist");
            return false;
        }

        public bool UpdateMessage(MessageBase message)
        {
            if (message == null)
            {
                EventLogManager.DefaultLogger.RecordWarning(Logging.EventGroupId(9), "Invalid message", "message cannot be null");
                return false;
            }

            if (string.IsNullOrEmpty(message.MessageName))
            {
                EventLogManager.DefaultLogger.RecordWarning(Logging.EventGroupId(9), "Invalid name", "name cannot be null or empty");
                return false;
            }

            if (MessageNames().Contains(message.MessageName))
            {
                MessageBase item = _messageStore.Messages.First(n => n.MessageName == message.MessageName);
                _messageStore.Messages.Remove(item);
            }

            // The stored copy is a clone and goes to the end of the list, so the caller can keep
            // editing its own object without changing the store.
            _messageStore.Messages.Add(message.CloneMessage());
            _messageStore.Dirty = true;
            _messageNames = null;

            return true;
        }

        public bool RenameMessage(string oldName, string newName)
        {
            // Equal old and new names are rejected as well.
            if (string.IsNullOrEmpty(oldName) || string.IsNullOrEmpty(newName) || (oldName == newName))
            {
                EventLogManager.DefaultLogger.RecordWarning(Logging.EventGroupId(9), "Invalid name", "name cannot be null or empty");
                return false;
            }

            if (MessageNames().Contains(oldName) && !MessageNames().Contains(newName))
            {
                MessageBase item = _messageStore.Messages.First(n => n.MessageName == oldName);
                // The stored message is renamed in place, without cloning.
                item.MessageName = newName;
                _messageStore.Dirty = true;
                _messageNames = null;

                return true;
            }

            EventLogManager.DefaultLogger.RecordWarning(Logging.EventGroupId(9), "Invalid name", "old name must exist and new name must be unique");
            return false;
        }

        public MessageBase GetMessage(string name)
        {
            // Returns null when no message has that name.
            return _messageStore.Messages.FirstOrDefault(n=>n.MessageName==name)?.CloneMessage();
        }

        public bool IsDirty => _messageStore.Dirty;

        public List<string> MessageNames()
        {          
            return _messageNames ?? (_messageNames=_messageStore.Messages.Select(item => item.MessageName).ToList());
        }
    }


}
