/*
 * Drives a popup that floats above a building. Callers set its text with SetText and its icon with
 * SetImageType or SetDoubleCoinProduction, then call Animate. Animate slides the popup up by
 * moveAmount over moveTime while the text and coin sprite fade, and deactivates the object when
 * the move ends. Every serialized reference is null-checked, so a prefab may leave any of them
 * unset.
 */
using Game.Scripts.Utils;
using TMPro;
using UnityEngine;

namespace BrataRen.CityMerge
{
    public class FloatingGameObject : MonoBehaviour
    {
        public float moveAmount;
        public float moveTime;

        public TextMeshPro TMpro;
        public SpriteRenderer coin;
        
        public GameObject coinObj;
        public GameObject DoubleCoinObj;
        public GameObject bucksObj;
        public GameObject partyNoteObj;
        
        /// <summary>
        /// Array order maps FloatingGameObjectType values to icons: index 0 coin, 1 bucks, 2 party
        /// note. DoubleCoinObj is not included, and a new array is built on each access.
        /// </summary>
        GameObject[] _gameObjects
        {
            get { return new[] {coinObj, bucksObj, partyNoteObj}; }
        }
        
        public Material[] PartyNoteMaterials;
        
        public void SetText(string text, Color color)
        {
            var number = string.Format("{0:0.00}", text);

            if (TMpro != null)
            {
                TMpro.text  = number;
                TMpro.color = color;
            }
        }

        public void SetText(string text)
        {
            if (TMpro != null)
            {
                TMpro.text  = text;
            }
        }

        /// <summary>
        /// When both objects are set, exactly one of single coin or double coin is shown.
        /// </summary>
        public void SetDoubleCoinProduction(bool value)
        {
            if (coinObj != null)
            {
                coinObj.SetActive(!value);    
            }

            if (DoubleCoinObj != null)
            {
                DoubleCoinObj.SetActive(value);    
            }
        }

        /// <summary>
        /// Alpha and colour are reset to full first, so a popup reused after an earlier fade
        /// becomes visible again.
        /// </summary>
        public void Animate()
        {
            if (coin != null)
            {
                coin.color = Color.white;    
            }
            
            if (TMpro != null)
            {
                TMpro.alpha = 1;    
            }
            
            // Earlier tweens are cancelled so repeated calls don't stack. The move starts from the
            // current local Y, so a call made mid-flight rises from that point.
            LeanTween.cancel(gameObject);
            LeanTween.moveLocalY(gameObject, transform.localPosition.y + moveAmount, moveTime).setEase(LeanTweenType.easeOutQuad).setOnComplete(() =>
            {
                // The popup hides itself here, so a caller must reactivate it before reusing it.
                gameObject.SetActive(false);
            });
            
            if (TMpro != null)
            {
                LeanTween.cancel(TMpro.gameObject);
                // The fade runs from the alpha of 1 set above down to 0. easeInCubic keeps the
                // text mostly opaque early and fades it late.
                LeanTween.value(TMpro.gameObject, TMpro.alpha, 0,moveTime).setEase(LeanTweenType.easeInCubic).setOnUpdate(val =>
                {
                    TMpro.alpha = val;
                });
            }
            
            if (coin != null)
            {
                LeanTween.cancel(coin.gameObject);
                LeanTween.color(coin.gameObject, new Color(1,1,1,0), moveTime).setEase(LeanTweenType.easeInCubic);
            }
        }

        public void SetImageType(FloatingGameObjectType type)
        {
            var gameObjects = _gameObjects;
            for (var i = 0; i < gameObjects.Length; i++)
            {
                var o = gameObjects[i];
                if (o != null)
                {
                    // For example, a type cast to 1 activates bucksObj and hides the other two; a
                    // value outside 0–2 hides all three.
                    o.SetActive((int)type == i);
                }
            }
        }
    }
}
