/*
 * Keeps one virus chain rooted at the top and one at the bottom of each of 18 columns, and adds
 * viruses to randomly chosen chains. On each update it reports to the game whether any chain has
 * grown to the middle row or to one short of it. The game calls update on each gameplay frame,
 * before its background pulse reads the resulting flags, and calls spawnVirus on its own spawn
 * timer.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace FullVirusPanic
{
    public class VirusSpawner
    {
        /// <summary>
        /// These arrays are static, so constructing a new spawner replaces the chains that all
        /// other code sees through them.
        /// </summary>
        public static VirusChain[] topRoots = new VirusChain[VirusAttackGame.numOfVirusColumns];
        public static VirusChain[] botRoots = new VirusChain[VirusAttackGame.numOfVirusColumns];

        Game game;
        bool allChainNotBlockingCenter = true;
        bool allChainNotCloseToCenter = true;
        public VirusSpawner(Game game)
        {
            this.game = game;
            for (int i = 0; i < VirusAttackGame.numOfVirusColumns; i++)
            {
                // The division happens before scaling: at 800 pixels wide, 800 / 18 = 44, so
                // column i sits at x = 44i + 25 and the last at 773.
                float cx = (game.Window.ClientBounds.Width / VirusAttackGame.numOfVirusColumns) * i;
               
                Vector2 pos = new Vector2(cx + 25, 25);
                topRoots[i] = new VirusChain(game, pos, true);
            }
            for (int i = 0; i < VirusAttackGame.numOfVirusColumns; i++)
            {
                float cx = (game.Window.ClientBounds.Width / VirusAttackGame.numOfVirusColumns) * i;
                Vector2 pos = new Vector2(cx + 25, game.Window.ClientBounds.Height - 25);
                botRoots[i] = new VirusChain(game, pos, false);
            }
        }
        public void spawnVirus(Texture2D[] texture, Texture2D[] expTexA, int type)
        {
            bool spawned = false;
            Random ran = new Random();
            int top = ran.Next(2);
            int i = ran.Next(VirusAttackGame.numOfVirusColumns);
            // Keeps drawing a random side and column until some chain's spawn returns true. It
            // relies on at least one chain accepting.
            while (!spawned )
            {
                if (top == 1)
                {
                    
                    spawned =  topRoots[i].spawn(texture, expTexA,type);
                }
                else  
                {
                    spawned =  botRoots[i].spawn(texture, expTexA, type);
                }
                top = ran.Next(2);
                i = ran.Next(VirusAttackGame.numOfVirusColumns);
            }
        }
        public void update()
        {
            allChainNotBlockingCenter = true;
            allChainNotCloseToCenter = true;
            foreach (VirusChain vc in topRoots)
            {
                vc.update();
                // A chain holding numOfVirusRowsHalf viruses (7) reaches the centre line and marks
                // the red cell's path as blocked. One fewer (6) only marks a virus as close.
                if (vc.count() == VirusAttackGame.numOfVirusRowsHalf)
                {
                    allChainNotBlockingCenter = false;
                }
                else if (vc.count() == VirusAttackGame.numOfVirusRowsHalf - 1)
                {
                    allChainNotCloseToCenter = false;
                }
            }
            foreach (VirusChain vc in botRoots)
            {
                vc.update();
                if (vc.count() == VirusAttackGame.numOfVirusRowsHalf)
                {
                    allChainNotBlockingCenter = false;
                }
                else if (vc.count() == VirusAttackGame.numOfVirusRowsHalf - 1)
                {
                    allChainNotCloseToCenter = false;
                }
            }
            // The flags are published as negations, so the game's flags are true when any chain
            // matched.
            VirusAttackGame.dangerRedPathBlocked = !allChainNotBlockingCenter;
            VirusAttackGame.dangerVirusIsClose = !allChainNotCloseToCenter;
        }
    }
}
