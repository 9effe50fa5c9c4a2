/*
 * Turns on layered rarity effects for a hero. A_Object shows for EX, S, SS and N; Ex_Object for
 * EX, S and SS; S_Object for S and SS; and SS_Object only for SS. Any other rarity shows none of
 * them.
 */
using UnityEngine;
using Zallevex.Common;
using Zallevex.Common.Entities;

public class UI_Hero_SFX_EX_SS_S : MonoBehaviour
{
    [SerializeField] GameObject Ex_Object;
    [SerializeField] GameObject S_Object;
    [SerializeField] GameObject SS_Object;
    [SerializeField] GameObject A_Object;
    public void Setup(MonsterRarity rarity)
    {
        
        // Each branch sets all four objects, so a reused component never keeps effects left over
        // from an earlier call.
        if (rarity == MonsterRarity.EX)
        {
            Ex_Object.SetActive(true);
            S_Object.SetActive(false);
            SS_Object.SetActive(false);
            A_Object.SetActive(true);
        }
        else if (rarity == MonsterRarity.S)
        {
            Ex_Object.SetActive(true);
            S_Object.SetActive(true);
            SS_Object.SetActive(false);
            A_Object.SetActive(true);
        }
        else if (rarity == MonsterRarity.SS)
        {
            Ex_Object.SetActive(true);
            S_Object.SetActive(true);
            SS_Object.SetActive(true);
            A_Object.SetActive(true);
        }
        else if (rarity == MonsterRarity.N)
        {
            Ex_Object.SetActive(false);
            S_Object.SetActive(false);
            SS_Object.SetActive(false);
            A_Object.SetActive(true);
        }
        else
        {
            Ex_Object.SetActive(false);
            S_Object.SetActive(false);
            SS_Object.SetActive(false);
            A_Object.SetActive(false);
        }
    }
}
