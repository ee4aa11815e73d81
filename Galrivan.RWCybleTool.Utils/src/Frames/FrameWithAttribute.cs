/*
 * Small contracts for per-miu Fdr records, generic id, value and name data items, and the key that
 * identifies a frame by type, optional number and code bytes.
 */
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Parameters;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Galrivan.RWCybleTool.Utils.Frames
{
    public interface IFdr
    {
        String Miu
        { get; }

        IList<IFdrElement> Elements { get; }
    }

    public interface IFdrElement
    {
        DateTime Date { get; }
    }

    public interface IData
    {
        int Id
        { get; }

        object Value
        { get; }
        string Name { get; }
    }

    public interface IFrameKey
    {
        FrameManager.Frame Frame { get; }
        Byte? Number { get; }
        Byte[] Code { get; }
        /// <summary>
        /// Equals(IFrameKey) is an overload separate from object.Equals, so a call through an
        /// object-typed reference does not reach it.
        /// </summary>
        bool Equals(IFrameKey key);
    }

	public interface IFdrManager
	{
		IFdr Fdr(String miu);
	}
    
}
