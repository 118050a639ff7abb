/*
 * Extension methods decide what a document allows from its application mode, its LargeStart flag
 * and its link count. DEMO and FREE modes are checked first, so they allow update and save
 * whatever the other values are. In any other mode LargeStart blocks update and save, and save
 * also needs a known link count of at most 500. A null document can't be viewed, updated or saved,
 * yet CanUpdateOpen returns true for it.
 */
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants;

namespace VelriTro.Engine.Document
{
    public static class DocumentCapabilities
    {
        public static bool CanView(this VelriTroDocument linkerDocument)
        {
            if (linkerDocument == null)
            {
                return false;
            }

            return true;
        }

        public static bool CanUpdate(this VelriTroDocument linkerDocument)
        {
            if (linkerDocument == null)
            {
                return false;
            }

            // The mode checks come before LargeStart, so a DEMO or FREE document with LargeStart
            // set still gets true.
            if (linkerDocument.ApplicationMode == ApplicationMode.DEMO)
            {
                return true;
            }

            if (linkerDocument.ApplicationMode == ApplicationMode.FREE)
            {
                return true;
            }

            if (linkerDocument.LargeStart)
            {
                return false;
            }

            return true;
        }
        public static bool CanUpdateOpen(this VelriTroDocument linkerDocument)
        {
            if (linkerDocument == null)
            {
                // Unlike the other three checks, a null document yields true here.
                return true;
            }

            if (linkerDocument.ApplicationMode == ApplicationMode.DEMO)
            {
                return true;
            }

            if (linkerDocument.ApplicationMode == ApplicationMode.FREE)
            {
                return true;
            }

            if (linkerDocument.LargeStart)
            {
                return false;
            }

            return true;
        }

        public static bool CanSave(this VelriTroDocument linkerDocument)
        {
            if (linkerDocument == null)
            {
                return false;
            }

            if (linkerDocument.ApplicationMode == ApplicationMode.DEMO)
            {
                return true;
            }

            if (linkerDocument.ApplicationMode == ApplicationMode.FREE)
            {
                return true;
            }

            if (linkerDocument.LargeStart)
            {
                return false;
            }

            // A missing link count becomes int.MaxValue and so refuses the save; a count of 500
            // passes and 501 fails.
            if (linkerDocument.LinkCount.GetValueOrDefault(int.MaxValue) > 500)
            {
                return false;
            }

            return true;
        }
    }
}
