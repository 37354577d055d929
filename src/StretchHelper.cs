using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zennetia.Tdc
   {
   internal class StretchHelper
      {
      private StretchHelper()
         {
         }

      public static void Stretch(Form f, Size minSize, double maxWidthPercentage, double maxHeightPercentage)
         {
         // Find the largest font we'll allow:

         double maxWidth = Screen.PrimaryScreen.WorkingArea.Width * maxWidthPercentage / 100;
         // The percentages run from 0 to 100, so 80 allows 80% of the working area.
         double maxHeight = Screen.PrimaryScreen.WorkingArea.Height * maxHeightPercentage / 100;
         double factor = 1;

         using (Form clone = new Form())
            {
            clone.AutoScaleMode = AutoScaleMode.Font;
            clone.AutoScaleDimensions = f.AutoScaleDimensions;
            // The clone gets its own font copy, so disposing it leaves the form's font intact.
            clone.Font = new Font(f.Font, f.Font.Style);
            clone.Size = minSize;
            float bestSize = clone.Font.Size;
            Size bestChange = minSize;

            // Keep enlarging the font and rebuilding the form until we find the point where we have to go off the edge of the screen.
            // Keep track of the largest font that we ever had to make the form resize itself wider to accommodate. This resizing
            // will cause the form to shift things around...they may end up still fitting, but no longer wrapping how they were before.
            
            while (clone.Width < maxWidth && clone.Height < maxHeight)
               {
               // Record a font only when it made the form resize itself, so bestSize is the last
               // size that forced a resize while the form still fit.
               if (bestChange != clone.Size)
                  {
                  bestSize = clone.Font.Size;
                  bestChange = clone.Size;
                  }

               Font fo = clone.Font;
               clone.Font = new Font(clone.Font.FontFamily, clone.Font.SizeInPoints + 0.25f);
               fo.Dispose();
               }

            // For example, a best size of 11.25 against a form font of 9 gives a factor of 1.25.
            // If the loop never ran, the factor stays 1 and nothing is scaled.
            factor = bestSize / f.Font.Size;
            clone.Font.Dispose();
            }

         // Now actually enlarge if necessary:

         if (factor > 1)
            {
            // First, maximize without resizing forms. (This is basically a major bug workaround for ListViews.)
            // Then, it should figure out its own size and location when you drop back out of maximized.

            FormWindowState original = f.WindowState;
            if (original != FormWindowState.Maximized)
               {
               f.WindowState = FormWindowState.Maximized;
               }

            // Next, recursively walk through the tree of controls. For each one, make it bigger.

            SetFont(f, (float)factor);

            // Finally, set the form back to its original state.

            if (original != FormWindowState.Maximized)
               {
               f.WindowState = original;
               }
            }
         }

      private static void SetFont(Control c, float scaleFactor)
         {
         ListView view = c as ListView;
         // A control whose font equals its parent's inherits it, so the parent's new font already
         // reaches it; scaling it too would compound the factor.
         if (c.Parent == null // no parent, then we know it's not been resized
            || c.Font != c.Parent.Font) // fonts are different, then we know it's been resized so the inherited one is no good
            {
            // ListView.Font in "Detail" view on XP has a bug (I think) which causes incremental increase in font size,
            // don't do any scaling in this case

            if (view == null || view.View != View.Details || (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6 /* Vista or greater */))
               {
               // cache font in fo, because c.Font will create a new font instance each time it gets called
               Font fo = c.Font;

               c.Font = new Font(c.Font.FontFamily, c.Font.SizeInPoints * scaleFactor, c.Font.Style);

               // System fonts are left undisposed; only fonts owned here are released.
               if (!fo.IsSystemFont)
                  {
                  fo.Dispose();
                  }
               }
            }

         foreach (Control clone in c.Controls)
            {
            SetFont(clone, scaleFactor);
            }
         }
      }
   }
