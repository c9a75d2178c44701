/*
 * Holds one list entry: the text that GListBox splits into three lines, the ImageList index of its
 * picture, and a free Tag for the caller's own data.
 */
using System;

namespace InstantPlayer
{
    public class GListBoxItem
    {
        #region Member

        private String _myText;
        public String Text
        {
            get
            {
                return _myText;
            }
            set
            {
                _myText = value;
            }
        }
        private int _myImageIndex;
        public int ImageIndex
        {
            get
            {
                return _myImageIndex;
            }
            set
            {
                _myImageIndex = value;
            }
        }
        public object Tag;

        #endregion Member

        #region Constructor

        /// <summary>
        /// An index of -1, which the shorter constructors pass, makes GListBox draw the text
        /// without an image.
        /// </summary>
        public GListBoxItem(String text, int index)
        {
            _myText = text;
            _myImageIndex = index;
        }

        public GListBoxItem(String text)
            : this(text, -1) { }

        public GListBoxItem()
            : this("") { }

        /// <summary>
        /// Returning the text lets a plain ListBox, and GListBox's fallback branch, show the entry.
        /// </summary>
        public override string ToString()
        {
            return _myText;
        }

        #endregion Constructor

    }
}
