/*
 * A bonus-game pickup that, at setup, becomes either a random locked customisation item, a random
 * powerup or a lives bundle. It then spawns a matching model as its child. On contact with a
 * collider tagged "PlayerVisible", it grants the reward, records it in scEndOfBonusGame's tallies
 * and destroys itself. The pool of locked items is static and shared: it is rebuilt once after
 * BonusGameSetup raises the refresh flag, and each pickup that takes an item removes it from the
 * pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class scUnlockCollectable : scBaseCollectable {

    public GameObject m_shipModel;
    public GameObject m_trailModel;
    public GameObject m_colorModel;
	public GameObject m_powerupModel;
    public GameObject m_livesModel;

    /*** Private class variables ***/
    scItemKing.Items m_item;
	
	PowerupType m_powerup;
	
	public bool m_lives = false;
	
	public MeshRenderer m_meshRenderer;
	
	public bool m_powerupOnly = false;

    //Purely for optimisation, so the locked item list is only built once per bonus game
    static bool m_needSetupRefresh = true;
    /// <summary>
    /// Shared by all pickups; since each pickup that takes an item removes it, two pickups in one
    /// bonus game never offer the same item.
    /// </summary>
    static List<scItemKing.Items> m_allLockedItems = new List<scItemKing.Items>();
    static int m_collectedThisGame = 0;

    protected override void StartSetup()
    {
        base.StartSetup();
		
		if (m_meshRenderer != null)
			m_meshRenderer.enabled = false;
		
		if (m_lives)
		{
			// With the life system bypassed, a lives pickup becomes a powerup pickup instead.
			if (scController.BypassLifeSystem)
			{
				m_lives = false;
				m_powerupOnly = true;
			}
		}

        // GlobalSetup runs first so the shared pool exists before this pickup draws from it.
        GlobalSetup();
        IndividualSetup();
    }

    void GlobalSetup()
    {
        if (m_needSetupRefresh)
        {
            m_allLockedItems.Clear();

            foreach (scItemKing.Items item in System.Enum.GetValues(typeof(scItemKing.Items)))
            {
                // The pool holds items that are neither saved as unlocked nor unlocked by default
                // and are not disabled; None is excluded by its disabled flag.
                if ((scController.GameDataInstance.GetItemUnlocked(item) == false) && (scItemKing.GetUnlockedByDefault(item) == false))
                {
                    if (scItemKing.GetDisabled(item) == false)
                    {
                        m_allLockedItems.Add(item);
                    }
                }
            }

            m_collectedThisGame = 0;
            // Cleared here, so only the first pickup to set up after BonusGameSetup rebuilds the
            // pool.
            m_needSetupRefresh = false;
        }
    }

    void IndividualSetup()
    {
        if((!m_powerupOnly) && (!m_lives))
        {
            float value = Random.Range(0.0f, 1.0f);

            // The float Random.Range includes both ends, so about 60% of item pickups try for a
            // locked item; an empty pool falls back to a powerup.
            if (value > 0.4f)
            {
                if (m_allLockedItems.Count > 0)
                {
                    // The int overload excludes the upper bound, so the index always falls inside
                    // the list.
                    int index = Random.Range(0, m_allLockedItems.Count);

                    m_item = m_allLockedItems[index];

                    m_allLockedItems.RemoveAt(index);
                }
                else
                {
                    ChooseRandomPowerUp();
                }
            }
            else
            {
                ChooseRandomPowerUp();
            }
        }
        else
        {
            ChooseRandomPowerUp();
        }

		
        // m_item stays at its default, None, for powerup and lives pickups, and None's category is
        // what the switch reads for them.
        GameObject modelInstance = null;
        switch (scItemKing.GetCustomisationCategory(m_item))
        {
            case CustomisationCategory.Material:
                modelInstance = Instantiate(m_colorModel);
                break;
            case CustomisationCategory.Model:
				modelInstance = Instantiate(m_shipModel);
                break;
            case CustomisationCategory.Trail:
				modelInstance = Instantiate(m_trailModel);
                break;
			case CustomisationCategory.None:
					if(m_lives == false)
                    modelInstance = Instantiate(m_powerupModel);
                else
                    modelInstance = Instantiate(m_livesModel);
                break;
        }

        // A category not listed in the switch spawns no model.
        if(modelInstance != null)
        {
            modelInstance.transform.position = transform.position;
            modelInstance.transform.parent = transform;
        }
    }

    void ChooseRandomPowerUp()
    {
        // The int overload returns 1, 2 or 3, which is cast straight to PowerupType.
        int randomNumber = Random.Range(1, 4);
		
		m_powerup = (PowerupType) randomNumber;
    }

    void OnTriggerEnter(Collider other)
    {
        if(m_canCollect)
        {
            if (other.gameObject.tag == "PlayerVisible")
            {
				// A chosen item takes priority; otherwise m_lives decides between a powerup and
				// three lives.
				if (m_item != scItemKing.Items.None)
                {
					m_collectedThisGame++;

                    scController.GameDataInstance.SetItemUnlocked(m_item);

                    scEndOfBonusGame.m_itemsCollectedLastGame.Add(m_item);
                }
                else if (m_lives == false)
				{
					switch(m_powerup)
					{
						case PowerupType.Boost:
							scController.GameDataInstance.TotalBoosts += 1;
							break;
						case PowerupType.Rewind:
							scController.GameDataInstance.TotalRewinds += 1;
							break;
						case PowerupType.SuperTrajectoryPredictor:
							scController.GameDataInstance.TotalTrajectoryPredictors += 1;
							break;	
					}
					
					scEndOfBonusGame.m_powerupsCollectedLastGame.Add(m_powerup);
				}
				else
                {
					scController.GameDataInstance.TotalLives += 3;

                    scEndOfBonusGame.m_numOfLivesCollected++;
				}
				
                // The pickup is destroyed after one collection, so its reward is granted once.
                Destroy(this.gameObject);
            }
        }
    }

    //this is done to reduce constant checking for non changing values in update(), so we just calc it once when we need too.
    public static void BonusGameSetup()
    {
        // Call this before the bonus game's pickups run StartSetup: the flag makes the next
        // GlobalSetup rebuild the pool and reset the count, and the end-of-game tallies start
        // empty.
        m_needSetupRefresh = true;

        scEndOfBonusGame.m_itemsCollectedLastGame.Clear();
        scEndOfBonusGame.m_powerupsCollectedLastGame.Clear();
        scEndOfBonusGame.m_numOfLivesCollected = 0;
    }
}
