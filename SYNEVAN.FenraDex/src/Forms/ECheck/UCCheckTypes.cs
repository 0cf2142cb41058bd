/*
 * Reuses the whole dictionary editor for the review-type dictionary. All six hooks are overridden
 * with the type-list service calls and caption, so the grid, dialogs and reordering inherited from
 * UCCheckPlates run unchanged.
 */
using System.Collections.Generic;
using System.Data;

namespace SYNEVAN.FenraDex.Forms.ECheck
{
    /// <summary>
    /// 审查类别字典的维护：与审查专业字典相同，只是字典不同
    /// </summary>
    public class UCCheckTypes : UCCheckPlates
    {
        protected override string DicCaption { get { return "审查类别"; } }
        protected override DataSet GetList() { return CheckService.CheckAndGetTypeList(true); }
        protected override bool AddItem(string name) { return CheckService.AddTypeItem(name); }
        protected override bool UpdateItem(int id, string name) { return CheckService.UpdateTypeItem(id, name); }
        protected override bool DeleteItem(int id) { return CheckService.DeleteTypeItem(id); }
        protected override void SortItems(List<int> ids) { CheckService.SortTypeItems(ids); }
    }
}
