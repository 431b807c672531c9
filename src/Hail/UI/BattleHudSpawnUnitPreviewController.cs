/*
 * Sets up the ground marker on a unit placement preview from the card type: hidden for spells, and
 * scaled to building size for buildings.
 */
using UnityEngine;

using static GameplayCommon;

namespace Hail.UI
{
    public class BattleHudSpawnUnitPreviewController : MonoBehaviour
    {
        [SerializeField]
        RectTransform GridPositionPreview;

        /// <summary>
        /// The scale is uniform on all three axes and is read from the card's first unit.
        /// </summary>
        public void Init(CardData cardData)
        {
            if (GridPositionPreview != null)
            {
                GridPositionPreview.gameObject.SetActive(cardData.Model.CardType != CardTypes.SPELL);

                if (cardData.Model.CardType == CardTypes.BUILDING && cardData.Units.Count > 0)
                {
                    float buildingSize = cardData.Units[0].Data.BuildingSize;
                    GridPositionPreview.localScale = new Vector3(buildingSize, buildingSize, buildingSize);
                }
            }
        }
    }
}
