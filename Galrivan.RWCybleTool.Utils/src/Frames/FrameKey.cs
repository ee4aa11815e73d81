/*
 * Identifies a frame together with either a byte number or a byte code; each public constructor
 * sets at most one of the two. Equality requires the same frame, number and code, and the hash
 * mixes the same three parts.
 */
using System;
using System.Linq;

namespace Galrivan.RWCybleTool.Utils.Frames
{
	public class FrameKey:IFrameKey
	{
		public FrameManager.Frame Frame{ get; private set;}
		public byte? Number { get; private set; }
		public byte[] Code { get; private set; }

		public FrameKey(FrameManager.Frame frame) : this(frame, null, null)
		{
		}

		public FrameKey(FrameManager.Frame frame, byte number)
			: this(frame, number, null)
		{
		}

		public FrameKey(FrameManager.Frame frame, byte[] code)
			: this(frame, null, code)
		{
		}

		private FrameKey(FrameManager.Frame frame, byte? number, byte[] code)
		{
			this.Frame = frame;
			this.Number = number;
			this.Code = code;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			if (this == obj)
				return true;

			if (obj.GetType() != this.GetType())
				return false;

			return Equals((IFrameKey)obj);
		}

		public bool Equals(IFrameKey key)
		{
			return ((Frame == key.Frame)
			        && ((int?)Number == (int?)key.Number)
			        && (Utils.Equals(Code, key.Code)));
		}

		public override int GetHashCode()
		{
			// A null Number hashes to 0, and the bytes of Code are folded from 17 as (h*31)^b; for
			// {1,2}, (17*31)^1 gives 526, then (526*31)^2 gives 16304.
			return (((((int)Frame*397)^Number.GetHashCode())*397)^((Code!=null) ? Code.Aggregate(17, (current, elem) => current*31 ^ elem) : 0));
		}
	}
	
}
