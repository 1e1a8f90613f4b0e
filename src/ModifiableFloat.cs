/*
 * Keeps a float whose final value is its base plus every additive modifier, times every
 * multiplicative modifier, recomputed on each change. AddNewModifier stores the value under a
 * fresh id and hands back a Modifier handle. TrySetValue and RemoveModifier find the entry again
 * through the handle's mode and id. The two dictionaries are not serialized, so an instance loaded
 * by Unity needs Init before modifiers are added, and loading resets the final value to the base.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

[System.Serializable]
public class ModifiableFloat : ISerializationCallbackReceiver {
    // Defines an starting id for modifiers that don't use an invalid id.
    private const uint START_ID = 1;
    // Defines a modifier id that is considered an invalid id.
    private const uint INVALID_ID = 0;

    public float BaseValue {
        get { return _baseValue; }
        set { SetBaseValue(value); }
    }

    public uint ModifierCount => _modifierCount;
    
    
    public enum Mode {
        Mult,
        Add
    }

    /// <summary>
    /// Handle given to callers. It keeps its own copy of the value, which TrySetValue updates
    /// together with the dictionary entry.
    /// </summary>
    public class Modifier {
        private uint _id;
        private Mode _mode;
        private ModifiableFloat _parent;
        private float _value;

        public uint Id => _id;
        public float Value => _value;

        internal Modifier(uint id, Mode mode, ModifiableFloat parent, float value) {
            this._id = id;
            this._mode = mode;
            this._parent = parent;
            this._value = value;
        }
    
        public Mode GetMode() {
            return _mode;
        }

        public static bool IsValid(Modifier modifier) {
            return modifier != null && modifier._id != INVALID_ID;
        }
        
        /// <summary>
        /// Internal method to indicate that this modifier is invalid.
        /// Should only be used by the parent modifiable.
        /// </summary>
        internal void MakeInvalid(ModifiableFloat parent) {
            // Id 0 is never used as a key because ids start at 1, so a removed handle fails both
            // IsValid and the TrySetValue lookup.
            this._id = INVALID_ID;
            this._parent = null;
        }

        internal void SetValue(float value) {
            _value = value;
        }
    }

    
    #region Fields

    [SerializeField, DisableInPlayMode]
    private float _baseValue;
    /// <summary>
    /// Counts live modifiers of both modes; Init resets it to 0.
    /// </summary>
    [SerializeField, ReadOnly]
    private uint _modifierCount;

    private Dictionary<uint, float> _multModifier;
    private Dictionary<uint, float> _addModifier;
    
    [ShowInInspector, ReadOnly]
    private float _finalValue;
    
    private uint _nextModifierId = START_ID;
    

    #endregion



    public ModifiableFloat(float baseValue) {
        Init(baseValue);
    }

    /// <summary>
    /// Returns null only for a mode with no dictionary. Ids start at START_ID and increase, and are
    /// never reused, not even after Init.
    /// </summary>
    public Modifier AddNewModifier(float value, Mode mode) {
        var collection = GetCollection(mode);
        if (collection != null) {
            collection.Add(_nextModifierId, value);
            _nextModifierId++;
            Recompute();
            _modifierCount++;
            // _nextModifierId was already advanced, so subtracting one gives the handle the id
            // just used as the key.
            return new Modifier(_nextModifierId - 1, mode, this, value);
        }
        
        return null;
    }

    public float GetFinalValue() {
        return _finalValue;
    }

    public void IncreaseBaseValue(float delta) {
        SetBaseValue(_baseValue + delta);
    }

    public void Init() {
        Init(_baseValue);
    }

    /// <summary>
    /// Replaces both dictionaries, so existing handles no longer match anything; base and final
    /// value are both set to baseValue.
    /// </summary>
    public void Init(float baseValue) {  
        _addModifier = new Dictionary<uint, float>();
        _multModifier = new Dictionary<uint, float>();
        Clear();
        _baseValue = baseValue;
        _finalValue = baseValue;
    }

    public void OnAfterDeserialize() {
        // Modifiers are not serialized, so after loading the final value is just the base until
        // Init and new modifiers rebuild it.
        _finalValue = BaseValue;
    }

    public void OnBeforeSerialize() {
        
    }

    public void RemoveModifier(Modifier handle) {
        // Null or already removed handles are ignored, so a second removal does nothing.
        if (!Modifier.IsValid(handle))
            return;

        var collection = GetCollection(handle.GetMode());
        if (collection != null && collection.ContainsKey(handle.Id)) {
            collection.Remove(handle.Id);
            handle.MakeInvalid(this);
            _modifierCount--;
            Recompute();
        }
    }

    public void SetBaseValue(float value) {
        _baseValue = value;
        Recompute();
    }

    public bool TrySetValue(Modifier modifier, float value) {
        var collection = GetCollection(modifier.GetMode());
        if (collection != null && collection.ContainsKey(modifier.Id)) {
            modifier.SetValue(value);
            collection[modifier.Id] = value;
            Recompute();
            return true;
        }
        return false;
    }

    private void Clear() {
        _addModifier.Clear();
        _multModifier.Clear();
        // A deserialized instance starts at INVALID_ID; later ids stay unused so old handles match nothing.
        _nextModifierId = System.Math.Max(_nextModifierId, START_ID);
        _modifierCount = 0;
    }

    /// <summary>
    /// Any Mode value outside the two named members gets null, which the callers treat as no match.
    /// </summary>
    private Dictionary<uint, float> GetCollection(Mode mode) {
        switch (mode) {
            case Mode.Mult:
                return _multModifier;
            case Mode.Add:
                return _addModifier;
        }

        return null;
    }

    /// <summary>
    /// Adds are summed before any multiplier applies: base 10, one add of 5 and one mult of 2 give
    /// (10 + 5) * 2 = 30. With no modifiers the result is the base.
    /// </summary>
    private void Recompute() {
        _finalValue = _baseValue;

        foreach (var addModifier in _addModifier) {
            _finalValue += addModifier.Value;
        }

        foreach (var multModifier in _multModifier) {
            _finalValue *= multModifier.Value;
        }
    }
}
