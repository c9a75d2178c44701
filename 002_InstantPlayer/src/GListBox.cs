/*
 * Draws each list entry as three stacked lines of text beside an optional image, taking the lines
 * from the item's Text split at semicolons. The constructor switches the box to fixed owner
 * drawing, so every row is painted by OnDrawItem. OnDrawItem reads the ImageList's image size to
 * place both the lines and the text column. An ImageList must be assigned, and items must be
 * GListBoxItem objects; an entry of another type lands in the catch branch and is drawn as its
 * plain ToString text.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace InstantPlayer
{
    public class GListBox :
    System.Windows.Forms.ListBox
    {

        private ImageList _myImageList;
        public ImageList ImageList
        {
            get
            {
                return _myImageList;
            }
            set
            {
                _myImageList = value;
            }
        }

        /// <summary>
        /// Colors of the first, second and third text lines, in that order.
        /// </summary>
        Color topColor = Color.Red;
        Color middleColor = Color.Blue;
        Color bottomColor = Color.Black;
        int topSpace = 2;
        int leftSpace = 2;
        int seperator = 4;
        /// <summary>
        /// Vertical step between the text lines; it is overwritten on every draw with a third of
        /// the image height.
        /// </summary>
        int multyHeigth = 12;

        public GListBox()
        {
            this.DrawMode = DrawMode.OwnerDrawFixed;
        }

        protected override void OnDrawItem(System.Windows.Forms.DrawItemEventArgs e)
        {
            e.DrawBackground();
            e.DrawFocusRectangle();

            if (_myImageList == null)
                return;

            Rectangle DrawinArea = e.Bounds;
            Size imageSize = _myImageList.ImageSize;

            // Begin to draw items of the listbox
            try
            {
                // Index is -1 when the box paints a row with no item behind it.
                if (e.Index == -1 || Items.Count <= e.Index)
                    return;

                GListBoxItem objLis = (GListBoxItem)Items[e.Index];
                String[] itemStr = objLis.Text.Split(';');

                // For example, a 48-pixel-high image gives 16, so the three lines start at Top+2,
                // Top+18 and Top+34.
                multyHeigth = imageSize.Height / 3;

                // A text with fewer than three parts gets only its background and focus rectangle;
                // parts after the third are ignored.
                if (itemStr.Length < 3)
                    return;


                if (objLis.ImageIndex != -1)
                {
                    //Draw the image;
                    ImageList.Draw(e.Graphics, DrawinArea.Left + leftSpace, DrawinArea.Top + topSpace, objLis.ImageIndex);

                    
                    e.Graphics.DrawString(itemStr[0]
                        , e.Font,
                        new SolidBrush(topColor),
                        imageSize.Width + DrawinArea.Left + seperator,
                        DrawinArea.Top + topSpace
                        );

                    e.Graphics.DrawString(itemStr[1]
                        , e.Font,
                        new SolidBrush(middleColor),
                        imageSize.Width + DrawinArea.Left + seperator,
                        DrawinArea.Top + multyHeigth + topSpace
                        );

                    e.Graphics.DrawString(itemStr[2]
                        , e.Font,
                        new SolidBrush(bottomColor),
                        imageSize.Width + DrawinArea.Left + seperator,
                        DrawinArea.Top + multyHeigth * 2 + topSpace
                        );
            
                }
                else
                {
                    // With no image, the text still starts right of the image width, so this
                    // column lines up with rows that have an image.
                    e.Graphics.DrawString(itemStr[0], e.Font, new SolidBrush(topColor), imageSize.Width + DrawinArea.Left + seperator, DrawinArea.Top + topSpace);
                    e.Graphics.DrawString(itemStr[1], e.Font, new SolidBrush(middleColor), imageSize.Width + DrawinArea.Left + seperator, DrawinArea.Top + multyHeigth + topSpace);
                    e.Graphics.DrawString(itemStr[2], e.Font, new SolidBrush(bottomColor), imageSize.Width + DrawinArea.Left + seperator, DrawinArea.Top + multyHeigth * 2 + topSpace);
                }
            }
            catch
            {
                if (e.Index != -1)
                    e.Graphics.DrawString(Items[e.Index].ToString(), e.Font, new SolidBrush(e.ForeColor), DrawinArea.Left, DrawinArea.Top);
                else
                    e.Graphics.DrawString(this.Text, e.Font, new SolidBrush(e.ForeColor), DrawinArea.Left, DrawinArea.Top);
            }

            // Raises DrawItem for any subscribers, but only when none of the early returns above
            // was taken.
            base.OnDrawItem(e);
        }

    }
}
