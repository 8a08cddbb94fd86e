/*
 * Fills a set of child Tooltip components with a job's abilities and passives. Start binds them by
 * child name and creates an ultimate slot by cloning abilityFour if none exists. RefreshTooltips,
 * called by PlayerSelectButton on hover, sets each tooltip's ability or passive type from the
 * job's UnitMeta and the gender, then calls LoadAbility on each of them.
 */
using System;
using UnityEngine;

public class TooltipPanelManager : MonoBehaviour {

	Tooltip abilityOne;
	Tooltip abilityTwo;
	Tooltip abilityThree;
	Tooltip abilityFour;
	Tooltip ultimate;
	Tooltip classPassive;
	Tooltip archetypePassive;
	Tooltip genderPassive;

	// Use this for initialization
	public void Start () {
		abilityOne = transform.Find("abilityOne").GetComponent<Tooltip>();
		abilityTwo = transform.Find("abilityTwo").GetComponent<Tooltip>();
		abilityThree = transform.Find("abilityThree").GetComponent<Tooltip>();
		abilityFour = transform.Find("abilityFour").GetComponent<Tooltip>();
		// The ultimate slot is resolved through UltimateTooltip, so panels without an "ultimate"
		// child still get one.
		ultimate = UltimateTooltip();
		classPassive = transform.Find("classPassive").GetComponent<Tooltip>();
		genderPassive = transform.Find("genderPassive").GetComponent<Tooltip>();
	}

	public void RefreshTooltips(JobUtility.JobEnum job, GenderUtility.GenderEnum gender) {
		// The indexer requires the job to be in jobMap.
		UnitMeta meta = JobsMeta.instance.jobMap[job];
		abilityOne.abilityType = meta.abilityOneId;
		abilityTwo.abilityType = meta.abilityTwoId;
		abilityThree.abilityType = meta.abilityThreeId;
		abilityFour.abilityType = meta.abilityFourId;
		ultimate.abilityType = meta.ultimateId;
		// The ultimate slot is hidden for jobs whose ultimate is Pass and shown again for any
		// other job.
		ultimate.gameObject.SetActive(meta.ultimateId != AbilityUtility.AbilityEnum.Pass);
		
		classPassive.passiveType = meta.jobPassiveId;

		// Male maps to Swole and Female to Fancy; any other gender keeps the previously set
		// passive.
		switch (gender) {
			case GenderUtility.GenderEnum.Male:
				genderPassive.passiveType = AbilityUtility.PassiveEnum.Swole;
				break;
			case GenderUtility.GenderEnum.Female:
				genderPassive.passiveType = AbilityUtility.PassiveEnum.Fancy;
				break;
			default:
				break;
		}

		// LoadAbility runs only after every type has been assigned.
		abilityOne.LoadAbility("");
		abilityTwo.LoadAbility("");
		abilityThree.LoadAbility("");
		abilityFour.LoadAbility("");
		ultimate.LoadAbility("");
		classPassive.LoadAbility("");
		genderPassive.LoadAbility("");
	}
	
	private Tooltip UltimateTooltip() {
		// An existing ultimate child is reused, so a panel that already has one does not get a
		// duplicate.
		Transform t = transform.Find("ultimate");
		if (t != null) {
			return t.GetComponent<Tooltip>();
		} else {
			Transform abilityFourT = transform.Find("abilityFour");
			GameObject ultimateGO = UnityEngine.Object.Instantiate(abilityFourT.gameObject, transform);
			ultimateGO.name = "ultimate";
			// The clone is placed right after abilityFour, so the ultimate appears next to it in
			// sibling order.
			ultimateGO.transform.SetSiblingIndex(abilityFourT.GetSiblingIndex() + 1);
			return ultimateGO.GetComponent<Tooltip>();
		}
	}
}
