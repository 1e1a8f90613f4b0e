/*
 * Turns one Animator parameter name into an asset. OnValidate caches the name's hash, and
 * subclasses read and write that parameter by hash on whichever Animator they are given.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace CustomFramework.Animations
{
    public abstract class AAnimVar<T> : ScriptableObject
    {
        protected const string CREATE_ASSET_MENU_BASE_STRING = "SelteVan/AnimVar/";

        [SerializeField] 
        protected string _varName = "";
        [SerializeField] [ReadOnly] 
        protected int _hash = -1;

        public string VarName => _varName;
        public int Hash => _hash;

        

        public abstract void SetValue(T value, Animator animator);
        public abstract T GetValue(Animator animator);

        public void OnValidate()
        {
            // The hash is recomputed each time the asset validates and holds -1 until then.
            _hash = Animator.StringToHash(_varName);
        }
    }
}
