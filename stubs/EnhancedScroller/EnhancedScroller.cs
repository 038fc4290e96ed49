// Stands in for the EnhancedScroller asset (EnhancedUI.EnhancedScroller): a list that asks its
// delegate for the number of cells and a view for each, and lays the views out under the scroller,
// top to bottom. A reload replaces the views of the previous load.
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);
        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public class EnhancedScrollerCellView : MonoBehaviour
    {
    }

    public class EnhancedScroller : MonoBehaviour
    {
        public IEnhancedScrollerDelegate Delegate { get; set; }

        readonly List<EnhancedScrollerCellView> views = new List<EnhancedScrollerCellView>();

        public void ReloadData()
        {
            foreach (EnhancedScrollerCellView old in views)
                if (old != null)
                {
                    old.gameObject.SetActive(false);
                    Destroy(old.gameObject);
                }
            views.Clear();
            if (Delegate == null) return;

            int count = Delegate.GetNumberOfCells(this);
            float offset = 0f;
            for (int i = 0; i < count; i++)
            {
                EnhancedScrollerCellView view = Delegate.GetCellView(this, i, i);
                view.transform.localPosition = new Vector3(0f, -offset, 0f);
                offset += Delegate.GetCellViewSize(this, i);
            }
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            EnhancedScrollerCellView view = Instantiate(cellPrefab, transform);
            view.gameObject.SetActive(true);
            views.Add(view);
            return view;
        }
    }
}
