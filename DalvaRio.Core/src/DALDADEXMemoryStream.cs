using System;
using System.Drawing;
using System.IO;

namespace DalvaRio.Core
{
    /// <summary>
    /// A MemoryStream that writes and reads Int32 values and colours as four little-endian bytes
    /// each, so IconCache can store an image as its size followed by its pixels.
    /// </summary>
    public class DALDADEXMemoryStream : MemoryStream
    {
        public DALDADEXMemoryStream()
        {
        }

        public DALDADEXMemoryStream(byte[] buffer) : base(buffer)
        {
        }

        public void Write(int value)
        {
            Write(BitConverter.GetBytes(value), 0, 4);
        }

        /// <summary>
        /// A colour is stored as its ARGB value, so alpha survives the round trip.
        /// </summary>
        public void Write(Color color)
        {
            Write(color.ToArgb());
        }

        /// <summary>
        /// Throws EndOfStreamException when fewer than four bytes are left.
        /// </summary>
        public int ReadInt32()
        {
            byte[] bytes = new byte[4];
            if (Read(bytes, 0, 4) < 4)
            {
                throw new EndOfStreamException();
            }
            return BitConverter.ToInt32(bytes, 0);
        }

        public Color[] ReadColorArray(int count)
        {
            Color[] colors = new Color[count];
            for (int i = 0; i < count; i++)
            {
                colors[i] = Color.FromArgb(ReadInt32());
            }
            return colors;
        }
    }
}
