/*
 * Reads and writes named settings for one workspace. Every call opens a fresh unit of work from
 * the subclass and disposes it when the call ends.
 */
using DB.Repository;
using SyncLib.DB.Models;
using SyncLib.DB.UnitOfWork;

namespace Sync.Replica
{
    public abstract class ReplicaSettings : IReplicaSettings
    {
        private readonly string workspaceName;

        public ReplicaSettings(string workspaceName)
        {
            this.workspaceName = workspaceName;
        }

        protected abstract IBaseUnitOfWork GetUnitOfWork(string workspaceName);

        public Setting GetByName(string name)
        {
            using (var uof = GetUnitOfWork(workspaceName))
            {
                return uof.Settings.GetByName(name);
            }
        }

        public Setting SetByName(string name, object value)
        {
            using (var uof = GetUnitOfWork(workspaceName))
            {
                // SetByName is an upsert: a missing name adds a new Setting, while an existing one
                // has its Value replaced; both paths store value.ToString(), so value must not be
                // null.
                var setting = uof.Settings.GetByName(name);
                if (setting == null)
                {
                    setting = new Setting
                    {
                        Name = name,
                        Value = value.ToString()
                    };

                    uof.Settings.Add(setting);
                }
                else
                {
                    setting.Value = value.ToString();
                    uof.Settings.Update(setting);
                }

                // Only SetByName calls Complete, committing the add or update before the unit of
                // work is disposed.
                uof.Complete();
                return setting;
            }
        }
    }
}
