// Names the presentation files use from namespace Utilities, where the older copies of DaldeNor's environment
// types stood (Utilities' copy is not built): one binding for every file.
global using CurrentEnvironment = DaldeNor.CurrentEnvironment;
global using OSPlatform = DaldeNor.OSPlatform;
