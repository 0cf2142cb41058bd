/*
 * Names the block-table columns and block names used for entity data, and tests whether an entity
 * record is a reference to a given block.
 */
using System;
using SYNEVAN.FenraDex.CADExt.EntityService;

namespace SYNEVAN.FenraDex.UI
{
    public static class EntityProperty
    {
        /// <summary>
        /// 图块数据行中左下角、右上角坐标（double[]）的列名，同 BlockHelper 的图块表
        /// </summary>
        public const string BLK_MinPoint_ARY = "MinPoint";
        public const string BLK_MaxPoint_ARY = "MaxPoint";
        /// <summary>
        /// 面积合计文字块的块名
        /// </summary>
        public const string BLK_AreaSum_txt = "AreaSum_txt";
        /// <summary>
        /// 校审图层名中的标记
        /// </summary>
        public static readonly string LayerNamePrefix_Echeck = SYNEVAN.FenraDex.CADExt.ECheckPoint.c_ECheckSuffix;

        /// <summary>
        /// 图元是名为 blockName 的图块参照（不区分大小写）
        /// </summary>
        public static bool IsEchecks_Map(string blockName, EntityRecord record)
        {
            // Both conditions must hold, so a non-block entity fails even when the name matches.
            // Names compare ordinally and ignore case, so areasum_txt matches BLK_AreaSum_txt.
            // string.Equals gives false when only one side is null and true when both are.
            return record.IsBlockref && string.Equals(record.BlockName, blockName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
