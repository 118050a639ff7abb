/*
 * Builds a FilerExecutor from the filers that have at least one rule, drawn from two stores: the
 * document's storage and a folder on disk under rootPath.
 */
using System.Collections.Generic;
using VelriTro.Engine.Document;
using VelriTro.Engine.Function.AutoFile;
using VelriTro.Engine.Function.AutoFilerStore.Interface;
using VelriTro.Engine.Function.AutoFilerStore.Model;

namespace VelriTro.Engine.Function.AutoFilerStore.Helper
{
    public static class AutoFilerHelper
    {
        public static FilerExecutor CreateAutoFilerExecutor(VelriTroDocument linkerDocument, string rootPath)
        {
            IAutoFileStore filerStorage = null;
            IAutoFileStore filerLocal = null;
            List<AutoFiler> autoFilers = new List<AutoFiler>();

            filerLocal = new AutoFileStoreFileSystem(rootPath);
            filerStorage = new AutoFileStoreStorage(linkerDocument.VelriTroStorage);

            // Storage filers are added before folder filers, so they come first in the list handed
            // to the executor.
            foreach (AutoFilerEntry Entry in filerStorage.FetchAutoFilerEntrys())
            {
                AutoFiler filerData = filerStorage.LoadAutoFiler(Entry.ID);
                if (filerData != null)
                {
                    // Filers that could not be found, or that have no rules, are left out.
                    if (filerData.Rules.Count > 0)
                    {
                        autoFilers.Add(filerData);
                    }
                }
            }

            foreach (AutoFilerEntry Entry in filerLocal.FetchAutoFilerEntrys())
            {
                AutoFiler filerData = filerLocal.LoadAutoFiler(Entry.ID);
                if (filerData != null)
                {
                    if (filerData.Rules.Count > 0)
                    {
                        autoFilers.Add(filerData);
                    }
                }
            }

            return new FilerExecutor(autoFilers);
        }
    }
}
