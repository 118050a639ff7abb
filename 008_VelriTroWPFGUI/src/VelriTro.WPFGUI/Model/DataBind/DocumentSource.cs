/*
 * Base of the classes that keep bound data tied to one document: assigning a different document
 * calls OnDocumentChanging while the old one is still set, then OnDocumentChanged with the new
 * one.
 */
using System;
using VelriTro.Engine.Document;

namespace VelriTro.WPFGUI.Model.DataBind
{
    /// <summary>
    /// Keeps bound lists in step with a document; setting VelriTroDocument switches the document.
    /// </summary>
    public abstract class DocumentSource : IDisposable
    {
        private VelriTroDocument _velriTroDocument;

        public VelriTroDocument VelriTroDocument
        {
            get { return _velriTroDocument; }
            set
            {
                // Assigning the same document again calls neither hook.
                if (!Equals(_velriTroDocument, value))
                {
                    OnDocumentChanging();
                    _velriTroDocument = value;
                    OnDocumentChanged();
                }
            }
        }

        protected bool HaveDocument
        {
            get { return _velriTroDocument != null; }
        }

        public void Dispose()
        {
            DisposeObject();
        }

        protected virtual void DisposeObject()
        {
            // Dispose clears the field directly, so neither change hook runs.
            _velriTroDocument = null;
        }

        protected virtual void OnDocumentChanging()
        {
        }

        protected virtual void OnDocumentChanged()
        {
        }
    }
}
