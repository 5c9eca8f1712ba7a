/*
 * Pairs one game file with every product whose files share its URL;
 * Catalog.GenerateGameFileClusters creates and fills these.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Garroza.Tiptoi.BusinessLayer
{
    [Serializable]
    public class GameFileCluster
    {
        public GameFileCluster(GameFile file) {
            this.GameFile = file;
            this.ConnectedProducts = new List<Product>();
        }

        public GameFile GameFile { get; private set; }

        public List<Product> ConnectedProducts { get; private set; }
    }
}
