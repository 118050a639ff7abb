/*
 * Holds the column mappings of an import and keeps each item's owner link in step with its
 * membership, so a TargetIndex change on an item is raised as a model property change on the
 * collection. The owner is set when an item is added and cleared when it is removed or when the
 * list is cleared. The query methods report whether any source column is mapped at all, or whether
 * one is mapped to a target column with a given name.
 */
using System.Collections.Generic;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace VelriTro.WPFGUI.WindowView.ImportText.Model
{
    public class ColumnMappingCollection : BoundCollection<ColumnMapping>
    {
        public ColumnMappingCollection()
        {
        }

        /// <summary>
        /// Adds copies rather than the given objects, so the source items keep their own owner and
        /// later edits here leave them unchanged.
        /// </summary>
        public void AddCopy(IEnumerable<ColumnMapping> columnCollection)
        {
            foreach (var tColumn in columnCollection)
            {
                Add(new ColumnMapping(tColumn));
            }
        }

        public bool HaveMappings()
        {
            if (Count == 0)
            {
                return false;
            }
            var     iCount = 0;
            foreach (var tItem in this)
            {
                if (tItem.TargetIndex.HasValue)
                {
                    iCount++;
                }
            }

            return iCount > 0;
        }
        /// <summary>
        /// Returns false when there are no target columns or no mappings; otherwise it stops at the
        /// first match.
        /// </summary>
        public bool HaveMappingFor(string name, IColumnCollection? targetColumns)
        {
            if (targetColumns == null)
            {
                return false;
            }

            if (Count == 0)
            {
                return false;
            }
            
            foreach (var tItem in this)
            {
                if (tItem.TargetIndex.HasValue)
                {
                    // TargetIndex is used as an index into targetColumns, so it must lie within
                    // that range. Example: a mapping with TargetIndex 2 matches when
                    // targetColumns[2].Name equals name by ordinal comparison.
                    if (string.Equals(name, targetColumns[tItem.TargetIndex.Value].Name))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        internal void _MappingChanged(ColumnMapping tModelView, string propertyName)
        {
            this.OnModelPropertyChanged(tModelView, propertyName);
        }

        protected override void OnItemAdded(ColumnMapping tModelView)
        {
            // The owner is linked before the base notification runs, so handlers already see the
            // item attached.
            tModelView._Owner = this;
            base.OnItemAdded(tModelView);
        }

        protected override void OnListClearing()
        {
            // Every item is detached before the clear, so removed mappings stop reporting their
            // changes here.
            foreach (var tModelView in this)
            {
                tModelView._Owner = null;
            }
            base.OnListClearing();
        }

        protected override void OnItemRemoving(ColumnMapping tModelView)
        {
            tModelView._Owner = null;
            base.OnItemRemoving(tModelView);
        }
    }
}
