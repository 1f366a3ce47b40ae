// Stand-in for the game's scripting-host assembly, which can't be had here. It holds only the
// members that TeldaZa calls, plus the plain state that the example and the tests set. Positions
// are metres east and north; range and bearing are worked out from them.
using System;
using System.Collections.Generic;

namespace ScriptManagerWrappers
{
	public class GameWrapper
	{
		public SapiensManagerWrapper SapiensManager = new SapiensManagerWrapper();
	}

	public class SapiensManagerWrapper
	{
		public List<SapiensWrapper> Sapiens = new List<SapiensWrapper>();
	}

	public class SapiensWrapper
	{
		public string ObjectName;
		public bool isdead;
		public bool iswounded;
		// Morale as a fraction, 0 to 1.
		public float morale = 1.0f;

		public bool GetIsDead()
		{
			return isdead;
		}

		public bool GetIsWounded()
		{
			return iswounded;
		}

		public float GetMoralePercent()
		{
			return morale;
		}
	}

	public class MenuRootWrapper
	{
		public GuiDialsWrapper GuiDials = new GuiDialsWrapper();
	}

	public class GuiDialsWrapper
	{
		// HYDROPHONE is the needle in degrees relative to the bow, SPEED is in metres per second.
		public enum DialTypes
		{
			HYDROPHONE,
			SPEED
		}

		// Knots per metre per second.
		public float mps_kt = 1.943844f;
		public Dictionary<DialTypes, float> values = new Dictionary<DialTypes, float>();

		public float GetValue(DialTypes dial)
		{
			float value;
			values.TryGetValue(dial, out value);
			return value;
		}
	}

	public class MapControlWrapper
	{
		public UnitContactWrapper SubmarineContact;
		public List<UnitContactWrapper> AllContacts = new List<UnitContactWrapper>();
	}

	public class UnitContactWrapper
	{
		public float east;
		public float north;
		public float HeadingDEG;
		public bool IsDestroyed;

		public float RangeToContact(UnitContactWrapper other)
		{
			return (float)Math.Sqrt((other.east - east) * (other.east - east) + (other.north - north) * (other.north - north));
		}

		// True bearing from this unit to the other, 0 to 360.
		public float HeadingDEGToContact(UnitContactWrapper other)
		{
			double bearing = Math.Atan2(other.east - east, other.north - north) * 180.0 / Math.PI;
			return (float)(bearing < 0.0 ? bearing + 360.0 : bearing);
		}
	}
}
