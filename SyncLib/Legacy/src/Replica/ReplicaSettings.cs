/*
 * Reads and writes named settings for one workspace through a unit of work that subclasses supply.
 * Each call opens a fresh unit of work for the stored workspace name and disposes it before
 * returning.
 */
using SyncLib.DB.Models;
using SyncLib.DB.UnitOfWork;

namespace SyncLib.Replica
{
    public abstract class ReplicaSettings : IReplicaSettings
    {
        private readonly string workspaceName;

        protected abstract IBaseUnitOfWork GetUnitOfWork(string workspaceName);

        public ReplicaSettings(string workspaceName)
        {
            this.workspaceName = workspaceName;
        }
        public Setting GetByName(string name)
        {
            using (var data = this.GetUnitOfWork(this.workspaceName))
            {
                return data.Settings.GetByName(name);
            }
        }

        /// <summary>
        /// Adds the setting when the lookup returns null, otherwise overwrites its value. Values
        /// are stored as their ToString text, so a null value throws NullReferenceException.
        /// </summary>
        public Setting SetByName(string name, object value)
        {
            using (var data = this.GetUnitOfWork(this.workspaceName))
            {
                var setting = data.Settings.GetByName(name);
                if (setting == null)
                {
                    setting = new Setting()
                    {
                        Name = name,
                        Value = value.ToString()
                    };
                    data.Settings.Add(setting);
                }
                else
                {
                    setting.Value = value.ToString();
                    data.Settings.Update(setting);
                }
                // Reached in both branches, after the add or the update and before the unit of
                // work is disposed.
                data.Complete();
                return setting;
            }
        }
    }
}
