/*
 * Keeps the live virus cells that are updated and drawn each frame, plus a separate list of
 * exploding cells that other code reads through the property. Cells enter and leave both lists
 * only through the add and remove calls. destroyAll kills and drops every live cell but leaves the
 * exploding list as it is.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace FullVirusPanic
{
    public class AllVirusList
    {
        List<VirusCell> allvirus;
        List<VirusCell> allExplodingVirus;
        public List<VirusCell> AllExplodingVirus
        {
            get { return allExplodingVirus; }
        }
        Texture2D[] VirTex = new Texture2D[9];

        public AllVirusList()
        {
            allvirus = new List<VirusCell>();
            allExplodingVirus = new List<VirusCell>();
        }
        public void destroyAll()
        {
            // killself runs while this list is being enumerated, so it must not add to or remove
            // from this list.
            foreach (VirusCell v in allvirus)
            {
                v.killself();
            }
            allvirus.Clear();
        }
        public void addVirus(VirusCell v)
        {
            allvirus.Add(v);
        }
        public void addExplodingVirus(VirusCell v)
        {
            allExplodingVirus.Add(v);
        }
        public void removeVirus(VirusCell v)
        {
            allvirus.Remove(v);
        }
        public void removeExplodingVirus(VirusCell v)
        {
            allExplodingVirus.Remove(v);
        }
        public void updateAllVirus()
        {
            // Iterating over a copy lets a cell's update add or remove cells without breaking the
            // loop; cells removed during the pass still get their update this time.
            VirusCell[] vArray = new VirusCell[allvirus.Count];
            allvirus.CopyTo(vArray);

            for (int i = 0; i < vArray.Length; i++)
            {
                vArray[i].update();
            }
        }
        public void drawAllVirus()
        {
            // Enumerates the live list directly, so draw must not change it.
            foreach (VirusCell v in allvirus)
            {
                v.draw();
            }
        }
    }
}
