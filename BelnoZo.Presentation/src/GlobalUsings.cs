// Names the presentation files use from namespace Utilities, where the older copies of DaldeNor's environment
// types stood (Utilities' copy is not built): one binding for every file.
global using CurrentEnvironment = DaldeNor.CurrentEnvironment;
global using OSPlatform = DaldeNor.OSPlatform;
// The business layer's account and ACL entities, which files importing Accounts or SyncLib.DB.Models (for their
// enums and events) also mean.
global using Account = BelnoZo.Business.Account;
global using Acl = BelnoZo.Business.Acl;
