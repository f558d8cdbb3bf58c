/*
 * Moves, orders and animates the GameObject that renders an entity. Sort orders go to the first
 * child SpriteRenderer and to an optional "ice" child. The party animation reparents that sprite
 * under an Animator object and back again. The freeze effect resizes the ice sprite from a 0..1
 * progress value.
 */
using System;
using System.Linq;
using Entitas;
using Entitas.Unity.VisualDebugging;
using BrataRen.Framework.Pooling;
using BrataRen.Framework.Services;
using UnityEngine;

namespace BrataRen.CityMerge.Components
{
    [Game]
    public class ViewComponent : IComponent
    {
        public GameObject view;
        public int entityId;

        /// <summary>
        /// After the tween ends, the position is set exactly to end before onComplete runs.
        /// </summary>
        public void LerpViewToPosition(Vector3 end, float duration = 0.1f, LeanTweenType easeType = LeanTweenType.linear, Action onComplete = null)
        {
            LeanTween.move(view, end, duration).setEase(easeType).setOnComplete(() =>
            {
                SetViewToPosition(end);
                if(onComplete != null)
                    onComplete();
            });
        }

        public void SetViewToPosition(Vector3 position)
        {
            view.transform.position = position;
        }

        /// <summary>
        /// Scales the order by four, so view orders 0, 1 and 2 map to 0, 4 and 8. The ice, one
        /// order higher, then stays between neighbouring views.
        /// </summary>
        public void SetViewLayerOrder(int sortOrder)
        {
            SetSpriteRendererSortLayer(sortOrder * 4);
        }

        /// <summary>
        /// Does nothing without a view or a child SpriteRenderer. The ice child gets one order
        /// above the sprite, so it draws over it.
        /// </summary>
        public void SetSpriteRendererSortLayer(int sortOrder)
        {
            if (view != null)
            {
                SpriteRenderer spriteRenderer = view.GetComponentInChildren<SpriteRenderer>();
                if (spriteRenderer != null)
                {
                    spriteRenderer.sortingOrder = sortOrder;
                    Transform ice = view.transform.Find("ice");    
                    if (ice != null)
                    {
                        ice.GetComponent<SpriteRenderer>().sortingOrder = sortOrder + 1;
                    }
                    
                }
            }
        }

        /// <summary>
        /// Only switches the animation on; turning it off goes through RemovePartyHouse or
        /// SetPartyAnimation(false).
        /// </summary>
        public void SetPartyHouse(bool value)
        {
            SetPlayNode(value);
            if (value)
            {
                SetPartyAnimation(true);
            }
        }

        /// <summary>
        /// Uses the first child SpriteRenderer as the animated sprite. An Animator object on its
        /// parent whose name contains "partyanim" in any letter case is reused; otherwise a
        /// "PartyAnim" object is requested from the pool.
        /// </summary>
        public void SetPartyAnimation(bool value)
        {
            GameObject spriteForAnimation = view.GetComponentInChildren<SpriteRenderer>().gameObject;
            Animator[] animatorComponents = spriteForAnimation.transform.parent.gameObject.GetComponents<Animator>();
            var animatorGameObjects = animatorComponents.Where(component => component != null && component.gameObject.name.ToLower().Contains("partyanim")).Select(component => component.gameObject);
            var animatorGameObject = animatorGameObjects.FirstOrDefault() ?? ServiceLocator.Instance.GetService<PoolProvider>().RequestGameObject("PartyAnim");

            // When on, the animator object goes under the view and the sprite goes under the
            // animator, both at the view's position, giving the nesting view, animator, sprite.
            if (value)
            {
                animatorGameObject.transform.SetParent(view.gameObject.transform);
                animatorGameObject.transform.position = view.transform.position;

                spriteForAnimation.transform.SetParent(animatorGameObject.transform);
                spriteForAnimation.transform.position = view.transform.position;

                animatorGameObject.SetActive(true);
            }
            else
            {
                // When off, this runs only if the view has an Animator. If the sprite's parent
                // carries an Animator with the same object name, the sprite returns to the view
                // and that parent is destroyed. The chosen animator object is destroyed as well.
                var animator = view.GetComponentInChildren<Animator>();
                if (animator != null)
                {
                    var parentGameObject = spriteForAnimation.transform.parent.gameObject;
                    var parentAnimator = parentGameObject.GetComponent<Animator>();
                
                    if (parentAnimator != null && parentAnimator.gameObject.name == animatorGameObject.gameObject.name)
                    {
                        var goToDestroy = parentGameObject;

                        spriteForAnimation.transform.SetParent(view.transform);
                        spriteForAnimation.transform.position = view.transform.position;

                        goToDestroy.DestroyGameObject();
                    }
                    animatorGameObject.gameObject.DestroyGameObject();
                }
            }
        }

        public void SetPlayNode(bool value)
        {
            
        }

        /// <summary>
        /// Acts only when the view holds an Animator: it turns the party animation off and
        /// deactivates the first child particle system's object.
        /// </summary>
        public void RemovePartyHouse()
        {
            var animator = view.GetComponentInChildren<Animator>();
            if (animator != null)
            {
                SetPartyAnimation(false);
                var particleSystem = view.GetComponentInChildren<ParticleSystem>();
                if (particleSystem != null)
                {
                    particleSystem.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// The ice height follows progress, capped at the sprite's full rect height, and both sizes
        /// are scaled by 0.01. For example, a rect 256 pixels high at progress 0.5 gives a height
        /// of 1.28.
        /// </summary>
        public void UpdateFreezeAnimation(float process)
        {
            Transform ice = view.transform.Find("ice");
            SpriteRenderer iceSpriteRenderer = ice.GetComponent<SpriteRenderer>();
            float newHeight = iceSpriteRenderer.sprite.rect.size.y * process;
            if (newHeight > iceSpriteRenderer.sprite.rect.size.y)
            {
                newHeight = iceSpriteRenderer.sprite.rect.size.y;
            }

            iceSpriteRenderer.size = new Vector2(iceSpriteRenderer.sprite.rect.size.x * 0.01f, newHeight * 0.01f);
        }
    }
}
