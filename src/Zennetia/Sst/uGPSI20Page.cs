/*
 * Turns raw log dumps made of 258-byte records (a 2-byte big-endian page number, then 256 data
 * bytes) into 256-byte pages that carry a byte offset. It can also print a page as text, check
 * that pages rise in offset, look for a run of neighbouring pages, and merge two sorted page
 * arrays. The search and merge helpers give right answers only when their input is already in
 * ascending offset order.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;

namespace Zennetia.Sst
{
    public class uGPSI20Page
    {
        public enum uGPSI20PageType { Datalog, Eventlog };
        private readonly uGPSI20PageType pageType;
        /// <summary>
        /// Byte offset of the page, which is the page number times 256.
        /// </summary>
        private readonly uint offset;
        private readonly byte[] pageBytes;

        public uGPSI20Page(uGPSI20PageType pageType, ushort pageNumber, byte[] pageBytes)
        {
            if (pageBytes.Length != 256) throw new ArgumentException();

            this.pageType = pageType;
            // For example, page number 3 shifted left by 8 gives offset 768.
            this.offset = ((uint)pageNumber << 8);
            this.pageBytes = pageBytes;
        }

        public static uGPSI20Page[] BytesToPages(uGPSI20PageType pageType, byte[] byteArray)
        {
            // A remainder of 1 or 2 means the last record holds only some or all of its header and
            // no data, so it is rejected.
            if ((byteArray.Length % 258 == 1) || (byteArray.Length % 258 == 2)) throw new ArgumentException();

            // Rounds up so that a last partial record still becomes a page; for example, 600 bytes
            // give (600 + 257) / 258 = 3 pages.
            uGPSI20Page[] pageArray = new uGPSI20Page[(byteArray.Length + 257) / 258];
            for (int page = 0; page < pageArray.Length; page++)
            {
                byte[] pageBytes = new byte[256];

                // With 600 bytes, the third record starts at 516, so 600 - 516 - 2 = 82 data bytes
                // are copied.
                int bytesToCopy = Math.Min(byteArray.Length - (page * 258) - 2, 256);
                Array.Copy(byteArray, (page * 258) + 2, pageBytes, 0, bytesToCopy);
                while (bytesToCopy < 256) pageBytes[bytesToCopy++] = 0xFF;
                pageArray[page] = new uGPSI20Page(pageType, SstDataConverter.BigEndian.ConvertBytesToUInt16(byteArray, page * 258), pageBytes);
            }
            return pageArray;
        }

        public uGPSI20PageType PageType { get { return pageType; } }
        public uint Offset { get { return offset; } }
        public byte[] PageBytes { get { return pageBytes; } }

        public override string ToString()
        {
            string pageTypeString = String.Empty;
            switch (this.pageType)
            {
                case uGPSI20PageType.Datalog: pageTypeString = "packedDatalogRecord"; break;
                case uGPSI20PageType.Eventlog: pageTypeString = "packedEventlogRecord"; break;
            }

            StringBuilder stringBuilder = new StringBuilder(818);
            stringBuilder.AppendFormat("{0},{1},", pageTypeString, this.offset);
            // Each byte is written as two hex digits followed by a space.
            for (int i = 0; i < this.pageBytes.Length; i++) stringBuilder.AppendFormat("{0} ", this.pageBytes[i].ToString("X2"));
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Pages must rise strictly, so a repeated offset fails; an array of zero or one page
        /// passes.
        /// </summary>
        public static bool CheckPageOrder(uGPSI20Page[] pageArray)
        {
            bool pagesInOrder = true;
            for (int i = 0; i < pageArray.Length - 1; i++)
            {
                if (pageArray[i].Offset >= pageArray[i + 1].Offset) pagesInOrder = false;
            }
            return pagesInOrder;
        }

        /// <summary>
        /// Looks only at the first page whose offset is not below the one asked for, and stops
        /// there.
        /// </summary>
        public static bool ContainsPages(uGPSI20Page[] pageArray, uint offset, uint numberOfPages)
        {
            bool pagesFound = false;
            for (int i = 0; i < pageArray.Length; i++)
            {
                if (pageArray[i].Offset < offset) continue;

                // The run must start exactly at the asked-for offset and must fit in the array;
                // with numberOfPages of 0 the result is false.
                if ((pageArray[i].Offset == offset) && (i + numberOfPages <= pageArray.Length))
                {
                    int j = 1;
                    for (; j < numberOfPages; j++)
                    {
                        if (pageArray[i + j].Offset != pageArray[i].Offset + (j * 256)) break;
                    }
                    // For example, offset 512 with two pages needs pages at 512 and 768 in
                    // neighbouring slots.
                    pagesFound = (j == numberOfPages);
                }
                break;
            }
            return (pagesFound);
        }

        /// <summary>
        /// Merges two arrays sorted by offset and puts the result back into sourceRows through the
        /// ref parameter.
        /// </summary>
        public static void CombinePages(ref uGPSI20Page[] sourceRows, uGPSI20Page[] rowsToAdd)
        {
            uGPSI20Page[] newRowArray = new uGPSI20Page[sourceRows.Length + rowsToAdd.Length];
            int newRowIndex = 0;
            int sourceRowIndex = 0;
            int rowsToAddIndex = 0;

            while ((sourceRowIndex < sourceRows.Length) || (rowsToAddIndex < rowsToAdd.Length))
            {
                if (
                    (sourceRowIndex < sourceRows.Length) &&
                    (rowsToAddIndex < rowsToAdd.Length) &&
                    (sourceRows[sourceRowIndex].Offset == rowsToAdd[rowsToAddIndex].Offset))
                {
                    // On equal offsets the source page is kept and the added page is dropped.
                    newRowArray[newRowIndex++] = sourceRows[sourceRowIndex++];
                    rowsToAddIndex++;
                }
                else if ((sourceRowIndex < sourceRows.Length) &&
                         ((rowsToAddIndex == rowsToAdd.Length) || (sourceRows[sourceRowIndex].Offset < rowsToAdd[rowsToAddIndex].Offset)))
                {
                    newRowArray[newRowIndex++] = sourceRows[sourceRowIndex++];
                }
                else
                {
                    newRowArray[newRowIndex++] = rowsToAdd[rowsToAddIndex++];
                }
            }

            // Trims the space that dropped duplicates left unused.
            Array.Resize(ref newRowArray, newRowIndex);
            sourceRows = newRowArray;
        }
    }

}
