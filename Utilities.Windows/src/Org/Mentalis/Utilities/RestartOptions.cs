using Org.Mentalis.Utilities;
using System.Runtime.CompilerServices;

namespace Org.Mentalis.Utilities
{
	/// <summary>
	/// Suspend and Hibernate are negative, so they cannot collide with the non-negative bit values.
	/// </summary>
	public enum RestartOptions
	{
		LogOff   = 0x00,   //LogOff Windows        
		ShutDown = 0x01,   //Shut off system        
		Reboot   = 0x02,   //Shut off and powerup   
		PowerOff = 0x08,   //Shut off and power down
		Suspend  = -1,     //Suspend                
		Hibernate= -2,     //Hibernates             
	}
}
