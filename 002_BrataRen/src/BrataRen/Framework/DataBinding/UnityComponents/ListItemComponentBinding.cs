/*
 * A list-item binding whose value changes and component refreshes do nothing; ListComponentBinding
 * pools and instantiates it as its item prefab.
 */
using UnityEngine;

namespace BrataRen.Framework.DataBinding.UnityComponents
{
    public class ListItemComponentBinding : ComponentBinding<ListItemComponentBinding, string>
    {


        protected override void Awake()
        {
            base.Awake();
        }

        protected override void OnValueChanged(string newValue)
        {

        }


        protected override void OnRefreshComponent()
        {

        }



    }
}
