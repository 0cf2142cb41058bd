/*
 * Defines the shared base for menu commands. A caller runs a command by passing the clicked item
 * to Run, and asks CheckVisible and CheckEnable for each tree node when it builds the context
 * menu. The base Run does nothing and the two checks return true, so a subclass overrides only
 * what it needs. SelectedNode and SelectedNode2 share one field, so a node that SelectedNode2
 * finds lazily is then also returned by SelectedNode, and the other way round. MenuRow carries the
 * permission menu row that subclasses read their settings from.
 */
using System.Data;
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;


namespace SYNEVAN.FenraDex.Commands
{
    public abstract class BaseCommand
    {
        /// <summary>
        /// The base class only ever sets this field and m_GroupMenuText to null, so ShortcutKey and
        /// GroupMenuText return null unless a subclass overrides them.
        /// </summary>
        private string m_ShortcutKey;
        private string m_GroupMenuText;
        private TreeNode m_SelectNode;
        private DataRow m_MenuRow;


        /// <summary>
        /// 快捷键
        /// </summary>
        public virtual string ShortcutKey
        {
            get
            {
                return m_ShortcutKey;
            }
        }

        public virtual string GroupMenuText
        {
            get
            {
                return m_GroupMenuText;
            }
        }

        public TreeNode SelectedNode
        {
            get
            {
                return m_SelectNode;
            }
            set
            {
                m_SelectNode = value;

                // Setting a node also selects it in its TreeView, but only when the node is
                // already attached to one. A null value just clears the stored node.
                if (value != null)
                {
                    if (value.TreeView != null)
                    {
                        value.TreeView.SelectedNode = value;
                    }
                }
            }
        }

        public TreeNode SelectedNode2
        {
            get
            {
                // The node is resolved lazily from the active drawing's full path. If the panel
                // finds no node, the field stays null and the lookup runs again on the next read.
                if (m_SelectNode == null)
                {
                    string fullPath = CadUtility.GetCurrentDwgPath();

                    m_SelectNode = Forms.BIMDesignPanel.Instance.GetTreeNode(fullPath);
                }
                return m_SelectNode;
            }
        }

        /// <summary>
        /// 获取当前权限菜单所对应的DataRow
        /// </summary>
        public DataRow MenuRow
        {
            get
            {
                return m_MenuRow;
            }
            set
            {
                m_MenuRow = value;
            }
        }

        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="sender"></param>
        public virtual void Run(object sender)
        {
        }

        /// <summary>
        /// 检查是否在TreeNode右键菜单显示
        /// 当Visiable为false时，子菜单不可点击
        /// </summary>
        /// <param name="treeNode"></param>
        /// <returns></returns>
        public virtual bool CheckVisible(TreeNode treeNode)
        {
            return true;
        }

        /// <summary>
        /// 检查是否在TreeNode右键菜单显示
        /// 当SetEnable为false时，子菜单显示但不可点击
        /// </summary>
        /// <param name="treeNode"></param>
        /// <returns></returns>
        public virtual bool CheckEnable(TreeNode treeNode, ToolStripMenuItem menuitem)
        {
            return true;
        }


        protected BaseCommand()
        {
            m_ShortcutKey = null;
            m_GroupMenuText = null;
            m_SelectNode = null;
            m_MenuRow = null;
        }
    }
}
