/*
 * Collects battle components from three named scene objects and initializes them in two passes. A
 * missing object is skipped, so a scene can lack any of them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Salt.Battle
{
    public class BattleComponentInitializer : MonoBehaviour
    {
        public List<IBattleComponent> battleComponents;
        /// <summary>
        /// Set once both passes have run, so a second Start call returns at once and never adds
        /// components twice.
        /// </summary>
        public bool hasInitialized;

        public void Awake()
        {
            battleComponents = new List<IBattleComponent>();
        }
        
        public void Start()
        {
            if (hasInitialized) return;
            GameObject playerController = GameObject.Find("PlayerController");
            GameObject levelManager = GameObject.Find("LevelManager");
            GameObject debugMultiplayer = GameObject.Find("DebugMultiplayer");
            
            if (levelManager != null)
            {
                battleComponents.Add(levelManager.GetComponent<BattleManager>());
            }

            if (playerController != null)
            {
                battleComponents.Add(playerController.GetComponent<PlayerController>());
            }

            if (debugMultiplayer != null)
            {
                battleComponents.Add(debugMultiplayer.GetComponent<DebugMultiplayerController>());
            }
            
            // Every component gets PreInit before any gets Init, so Init can rely on work the
            // others did in PreInit. Within each pass the order is BattleManager,
            // PlayerController, then DebugMultiplayerController, as they were added.
            foreach (var battleComponent in battleComponents)
            {
                battleComponent.PreInit();
            }

            foreach (var battleComponent in battleComponents)
            {
                battleComponent.Init();
            }

            hasInitialized = true;
        }
    }
}
