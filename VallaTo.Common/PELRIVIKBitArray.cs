namespace VallaTo.Common
{
    /// <summary>
    /// A packed per-pixel mask, 32 pixels to an int, indexed by y * width + x.
    /// </summary>
    public class PELRIVIKBitArray
    {
        private int[] mIntArray;

        public PELRIVIKBitArray(int count)
        {
            mIntArray = new int[(count + 31) / 32];
        }

        /// <summary>
        /// The raw storage, as it is stored in content.
        /// </summary>
        public int[] IntArray
        {
            get { return mIntArray; }
            set { mIntArray = value; }
        }

        public bool this[int index]
        {
            get { return (mIntArray[index >> 5] & (1 << (index & 31))) != 0; }
            set
            {
                if (value)
                    mIntArray[index >> 5] |= 1 << (index & 31);
                else
                    mIntArray[index >> 5] &= ~(1 << (index & 31));
            }
        }
    }
}
