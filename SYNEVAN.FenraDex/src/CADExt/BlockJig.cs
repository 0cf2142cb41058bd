/*
 * Drags a block reference so it follows the cursor until a point is picked. The constructor sets
 * the block's color index to 1 and records its position. AutoCAD then calls Sampler to read a
 * cursor point, and calls Update to move the block only when Sampler returns OK. GetEntity hands
 * the moved block back to the caller once the drag ends.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;

namespace SYNEVAN.FenraDex.CADExt
{
    /// <summary>
    /// 实现Block拖拽调整操作的EntityJig类，当鼠标移动到图形中点取一定位置后停止操作，
    /// 否则方块将实时跟随鼠标平移到相应位置
    /// </summary>
    class BlockJig : EntityJig
    {
        //当前光标位置    
        private Point3d jigPos;
        //上一次光标位置    
        private Point3d lastJigPos;
        //持续插入
        private bool continuousSelPointInsert;

        /// <summary>
        /// 构造函数，需传入一个实体以调用EntityJig构造函数
        /// </summary>
        /// <param name="br"></param>
        public BlockJig(BlockReference br,bool continuousSelPointInsert)
            : base(br)
        {
            //修改当前实体颜色为红色  
            br.ColorIndex = 1;
            //获取此时方块前位置    
            jigPos = br.Position;

            // Chooses whether Sampler adds the extra prompt text for continuous insertion.
            this.continuousSelPointInsert = continuousSelPointInsert;
        }

         
        /// <summary>
        /// 控制获取光标位置的内部函数，指定光标类型等
        /// </summary>
        /// <param name="prompts"></param>
        /// <returns></returns>
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions jigOpts;
            PromptPointResult dres;
            jigOpts = new JigPromptPointOptions();
            // These flags let the user type 3D coordinates and reject zero or negative responses.
            jigOpts.UserInputControls = (UserInputControls.Accept3dCoordinates | UserInputControls.NoZeroResponseAccepted | UserInputControls.NoNegativeResponseAccepted);
            //设置提示字符串     
            jigOpts.Message = YZSelectSysAssist.GetDynamicStr("Jig_Prompt_belt");
            //连续拖动
            if (this.continuousSelPointInsert)
            {
                // In continuous mode a second resource string is appended to the base prompt.
                jigOpts.Message += YZSelectSysAssist.GetDynamicStr("close_continuous_selPointInsert");
            }
            //获取光标点击的三维坐标   
            dres = prompts.AcquirePoint(jigOpts);
            //判断使用者点击点是否与上次一致，如果是，返回图元保持不动  
            if (this.lastJigPos == dres.Value)
            {
                // NoChange makes AutoCAD skip Update, so the block is not redrawn. Because
                // lastJigPos starts at the origin, a first sample at (0,0,0) also ends up here.
                return SamplerStatus.NoChange;
            }
            else
            {
                //没有一致则记录新的光标点    
                this.lastJigPos = dres.Value;
                // OK makes AutoCAD call Update, which reads the point just stored in lastJigPos.
                return SamplerStatus.OK;
            }
        }


        /// <summary>
        /// 根据光标位置更新实体内部函数
        /// </summary>
        /// <returns></returns>    
        protected override bool Update()
        {
            //将上次保存的jigPos赋予当前jigPos,并更新方块的位置    
            this.jigPos = this.lastJigPos;
            try
            {
                ((BlockReference)this.Entity).Position = this.jigPos;
            }
            catch (System.Exception)
            {
                // If setting Position throws, the method returns false so the failure is reported
                // instead of the exception escaping the jig.
                return false;
            }
            return true;
        }

        /// <summary>
        /// 响应jig句柄,以供在鼠标移动过程中，增量的加入图元到数据库
        /// </summary>
        /// <returns>返回实体</returns>
        public Entity GetEntity()
        {
            // This is the same BlockReference passed to the constructor, already carrying the last
            // updated position.
            return this.Entity;
        }

    }
}
