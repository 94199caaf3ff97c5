/*
 * Local file nodes read size and times from an IFileInfo and write times back to disk.
 * Out-of-range dates are repaired on construction and again when the last write time is read.
 * Times are exchanged as int Unix seconds. The hash is only stored here, never computed. The file
 * system defaults to the real one unless the node-info constructor supplies another.
 */
using Logging;
using DaldeNor;
using System.IO;
using System.IO.Abstractions;

namespace Sync.Node
{
	/// <summary>
	/// Local node
	/// </summary>
	public abstract class LocalFileNode : FileNode, ILocalFileNode
	{
		public IFileInfo Info {get;set;}

		static ILog log = LogManager.GetClassLogger(typeof(LocalFileNode));
		private string _hash;

		/// <summary>
		/// FixDate runs before Info is set, so repaired dates are written through pInfo itself.
		/// </summary>
		public LocalFileNode( IO.IRootNode pRoot, IFileInfo pInfo ) : base( pRoot, pInfo )
		{
			this.FixDate(pInfo);
			this.Info = pInfo;
		}

		/// <summary>
		/// The field initializer has already run, so this assignment replaces the default real
		/// FileSystem with fs.
		/// </summary>
		public LocalFileNode( IO.INodeInfo nodeInfo, IO.IRootNode pRoot, IFileSystem fs ) : base( pRoot, nodeInfo.Path.Relative )
		{
			this.fileSystem = fs;
			this.Info = fileSystem.FileInfo.FromFileName(nodeInfo.Path.Absolute);
		}
		
		public override int CreationTimeUtc 
		{ 
			get 
			{ 
				// Converts to Unix seconds and truncates to int.
				return (int)new System.DateTimeOffset(this.Info.CreationTimeUtc).ToUnixTimeSeconds();
			}

			set {
				// Writes the new time to disk, then calls Refresh so the cached Info reports it on
				// the next read.
				this.fileSystem.File.SetCreationTimeUtc(this.Path.Absolute, 
					System.DateTimeOffset.FromUnixTimeSeconds(value).DateTime);
				this.Info.Refresh();
			}
		}

		public override int LastWriteTimeUtc
		{	
			get
			{		
				if(this.Info.Exists)
				{
					// A write time before 1980-01-01 takes the creation time when that is later.
					// Otherwise both times are set to now. A failure is only logged, and the value
					// read afterward is returned.
					if(this.Info.LastWriteTime < new System.DateTime(1980, 1, 1))
					{
						try{	
							if(this.Info.CreationTime > new System.DateTime(1980, 1, 1)){
								this.Info.LastWriteTime = this.Info.CreationTime;
							}else{
								this.Info.LastWriteTime = System.DateTime.Now;
								this.Info.CreationTime = System.DateTime.Now;
							}
						}catch(System.Exception e)
						{
							log.Warn("Failed getting last update dstamp: " + e.Message);
						}
					}
				}
				return (int)DaldeNor.UnixTimeStamp.DateTimeToUnixTime(this.Info.LastWriteTimeUtc);
			}
			set {
				// Writes through System.IO.File on the absolute path, then refreshes Info so the
				// getter sees the change.
				System.IO.File.SetLastWriteTimeUtc(
						this.Path.Absolute, 
						DaldeNor.UnixTimeStamp.UnixTimeToDateTime(value) 
						);
				this.Info.Refresh();
			}
		}

		public override string Hash 
		{
			get {
				return _hash;
			}
			set	{
				_hash = value;
			}
		}

		public override long Size { 
			// The length always comes from Info, and assignments are discarded.
			get { return this.Info.Length; }
			set {}
		}

		// Creation and last write dates can fall outside the bounds
		// of acceptable dates; reset them to usable values.
		private void FixDate(IFileInfo pInfo)
		{
			if (pInfo.Exists)
			{
				// The creation time is fixed first, so a bad write time then copies a valid
				// creation time. For example, a creation time in 1970 becomes now, and a 1975
				// write time then becomes that same now. Failures are swallowed.
				if(pInfo.CreationTime < new System.DateTime(1980, 1, 1) || pInfo.CreationTime > System.DateTime.Now)
				{
					try{
						pInfo.CreationTime = System.DateTime.Now;
					}catch(System.Exception e){}
				}

				if(pInfo.LastWriteTime < new System.DateTime(1980, 1, 1) || pInfo.LastWriteTime > System.DateTime.Now)
				{
					try{	
						pInfo.LastWriteTime = pInfo.CreationTime;
					}catch(System.Exception e){}
				}
			}
		}

		private IFileSystem fileSystem = new FileSystem();
	}
}
