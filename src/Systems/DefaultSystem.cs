/*
 * Block system that switches the global gravity flag on when constructed; its drawing and layout
 * overrides do nothing beyond returning early when Design is null.
 */
namespace CydaZo.Systems
{
    internal class DefaultSystem : BlockSystem
    {
        public DefaultSystem(Section analysis)
        {
            GlobalVar.Gravity = true;
        }

        public override void DrawWallBlocks(bool drawBlocks, double textHt, bool drawAll)
        {
            if (Design == null) return;
        }

        public override void SystemLayout(TCalcMode calc)
        {
            if (Design == null) return;
        }
    }
}
