using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;


/**This class implements a chain of virus cells and a set
 * of associated methods.
 */



namespace FullVirusPanic
{
    /// <summary>
    /// A line of cells growing from rootPos. The newest cell is always First, the one nearest the
    /// root's spawn side.
    /// </summary>
    public class VirusChain
    {
        LinkedList<VirusCell> vChain;
        Game game;
        Vector2 rootPos;
        private bool top = true; //denotes whther the chain originates from top or bottom of the screen

        public VirusChain(Game game, Vector2 rootPos, bool top)
        {
            vChain = new LinkedList<VirusCell>();
            this.rootPos = rootPos;
            this.game = game;
            this.top = top;
        }

        /// <summary>
        /// Returns false and spawns nothing while any cell is still moving, or once the chain holds
        /// numOfVirusRowsHalf cells.
        /// </summary>
        public bool spawn(Texture2D[] texture, Texture2D[] explodingTexA, int type)
        {
            if (!isBroken() && !isFull())
            {
                // Row height is half the window split into rows, in integer division: a 600 px
                // window with 7 rows gives 300 / 7 = 42.
                float height = game.Window.ClientBounds.Height / 2 / VirusAttackGame.numOfVirusRowsHalf;
                if (!top)
                {
                    // A negative height makes a bottom chain spawn below its root and push its
                    // cells upward.
                    height = -height; //if its a bottom chain, make the height negative
                }
                // The new cell starts one row behind the root. Every cell, the new one included,
                // then has its targets moved one row forward, so the chain slides in by a row.
                Vector2 spawnPos = new Vector2(rootPos.X, rootPos.Y - height);
                VirusCell v = new VirusCell(game, texture, explodingTexA, type, spawnPos);

                vChain.AddFirst(v);

                // Registered globally as well, so it is updated and drawn with all other cells.
                VirusAttackGame.VirusList.addVirus(v);

                foreach(VirusCell th in vChain)
                {
                    th.prevDest.Y = th.prevDest.Y + height;
                    th.destination.Y = th.destination.Y + height;
                }


                return true;
            }
            else
            {
                return false;
            }
        }

        public void kill(VirusCell v)
        {
            // v must be in this chain: Find returns null otherwise, and .Next then throws.
            LinkedListNode<VirusCell> currentNode = vChain.Find(v).Next;
            while (currentNode != null) //looping through all the virus cells after this one in the chain
            {
                // prevDest is set before destination changes because the next cell reads it as
                // this cell's old slot. Each later cell moves into the slot its predecessor held,
                // closing the gap.
                currentNode.Value.prevDest = currentNode.Value.destination;
                currentNode.Value.destination = currentNode.Previous.Value.prevDest;
                currentNode = currentNode.Next;
            }
            // Removal waits until after the loop, since the loop starts from v's node.
            vChain.Remove(v);
            v.killself();
            Sound.Play("virusdead");
            // Targets are resynced so the next kill or spawn starts from settled values.
            foreach (VirusCell t in vChain) //adding an update all virus ccell positions
            {
                t.prevDest = t.destination;
            }
        }

        public int count()
        {
            return vChain.Count;
        }
        public void update()
        {
            //update all cells
            VirusCell[] temp = new VirusCell[vChain.Count];
            // A snapshot is iterated because kill removes cells from vChain during the loop.
            vChain.CopyTo(temp, 0);
            for (int i = 0; i < temp.Length; i++)
            {
                if (DrawableSprite.intersectRotating(VirusAttackGame.Defender, temp[i]))
                {
                    // Each hit slows the defender by 7%.
                    VirusAttackGame.Defender.multSpeed(0.93f);
                    VirusAttackGame.Defender.score.addToScore(10, temp[i].type);
                    // A fourth red hit sets justExplodeRed. It is cleared here so only this one
                    // cell explodes.
                    if (VirusAttackGame.Defender.score.justExplodeRed)
                    {
                        temp[i].isExploding = true;
                        VirusAttackGame.Defender.score.justExplodeRed = false;
                        VirusAttackGame.Defender.knockBack(); //do a knock back so the defender doesnt immediately die again.
                        VirusAttackGame.VirusList.addExplodingVirus(temp[i]); //added so we have a list of struck exploding virus
                        Sound.Play("explode");
                        
                    }
                    kill(temp[i]);
                }
                else
                {
                    // This checks to see if the virus is within 100 pixels of an exploding virus. If so it adds to score
                    bool firstFlag = false;
                    VirusCell[] tempVirusAExplodeArray = VirusAttackGame.VirusList.AllExplodingVirus.ToArray();
                    // firstFlag stops the search at the first nearby exploding cell, so a cell is
                    // scored and killed at most once.
                    for (int j = 0; !firstFlag && j < tempVirusAExplodeArray.Length; j++)
                    {
                        // True when the two positions are strictly less than 100 px apart.
                        if (DrawableSprite.proximity(tempVirusAExplodeArray[j], temp[i], 100))
                        {
                            VirusAttackGame.Defender.score.addToScore(10, temp[i].type);
                            if (VirusAttackGame.Defender.score.justExplodeRed)
                            {
                                temp[i].isExploding = true;
                                VirusAttackGame.Defender.score.justExplodeRed = false;
                                VirusAttackGame.VirusList.addExplodingVirus(temp[i]); //added so we have a list of struck exploding virus
                            }
                            kill(temp[i]);
                            firstFlag = true;
                        }
                    }

                }
            }
        }
        public bool isBroken()
        {
            foreach (VirusCell v in vChain)
            {
                // Exact float comparison: a cell counts as still moving until it lands exactly on
                // its destination.
                if (v.destination.Y != v.Pos.Y)
                {
                    return true;
                }
            }
            return false;
        }

        public bool isFull()
        {
            if (vChain.Count >= VirusAttackGame.numOfVirusRowsHalf)
            {
                return true;
            }
            return false;
        }
    }
}
