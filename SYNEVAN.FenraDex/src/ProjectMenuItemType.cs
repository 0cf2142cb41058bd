/*
 * CatalogMenu is listed first, so it is the enum's default value (0).
 */
namespace SYNEVAN.FenraDex
{
    /// <summary>
    /// 服务器菜单行所属的菜单：目录右键菜单、文件右键菜单、工具菜单
    /// </summary>
    public enum ProjectMenuItemType
    {
        CatalogMenu,
        FileMenu,
        ToolMenu
    }
}
