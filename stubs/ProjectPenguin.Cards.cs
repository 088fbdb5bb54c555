// Stand-in for ProjectPenguin.Cards, the host program that loads the card packs (the maker's, not to be had).
// DataDelivery does the host's part for one card: it registers the card's inputs and outputs, hands Build
// the values given to each input (or the input's registered default), and keeps what Build sets by output
// index, with the messages the card logs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NSDataContainer;
using ProjectPenguin.Cards.Enums;
using ProjectPenguin.Cards.ProcessorCardHelpers;

namespace ProjectPenguin.Cards.Enums
{
    public enum DataProcessingMode { Item, List, Tree }
    public enum ClickableMode { Preview }
    public enum BuildLogLevel { Warning }
}

namespace ProjectPenguin.Cards.ProcessorCardHelpers
{
    public class DataCardSlot
    {
        internal object DefaultValue;
        public bool IsOptional { get; set; }
    }

    public interface IDataCardEmbedmentHelper
    {
        DataCardSlot AddWellKnownTypeOfDataCard(Type type, string name, string nickName, string description, DataProcessingMode mode, object defaultValue = null);
        DataCardSlot AddInputSideClickableBooleanCardEx(string name, bool defaultValue, string trueName, string falseName, bool isOptional, DataProcessingMode mode, ClickableMode clickableMode);
    }

    class DataCardSlots : List<DataCardSlot>, IDataCardEmbedmentHelper
    {
        public DataCardSlot AddWellKnownTypeOfDataCard(Type type, string name, string nickName, string description, DataProcessingMode mode, object defaultValue = null)
        {
            var slot = new DataCardSlot { DefaultValue = defaultValue };
            Add(slot);
            return slot;
        }

        public DataCardSlot AddInputSideClickableBooleanCardEx(string name, bool defaultValue, string trueName, string falseName, bool isOptional, DataProcessingMode mode, ClickableMode clickableMode)
            => AddWellKnownTypeOfDataCard(typeof(bool), name, name, name, mode, defaultValue);
    }
}

namespace ProjectPenguin.Cards
{
    public abstract class ProcessorCardBase
    {
        internal readonly List<string> Log = new List<string>();

        protected ProcessorCardBase(string name, string nickName, string description, string category, string subCategory) { }

        public abstract Guid CardGuid { get; }
        protected abstract void AddInputSideDataCards(IDataCardEmbedmentHelper helper);
        protected abstract void AddOutputSideDataCards(IDataCardEmbedmentHelper helper);
        public abstract void Build(IDataDelivery idd);

        protected void LogMessage(BuildLogLevel level, string message) => Log.Add(level + ": " + message);

        internal void Register(IDataCardEmbedmentHelper inputs, IDataCardEmbedmentHelper outputs)
        {
            AddInputSideDataCards(inputs);
            AddOutputSideDataCards(outputs);
        }
    }

    public interface IDataDelivery
    {
        bool GetDataItem<T>(int index, ref T destination);
        bool GetDataList<T>(int index, List<T> destination);
        void SetDataItem(int index, object data);
        void SetDataList(int index, IEnumerable data);
        void SetDataContainer<T>(int index, DataContainer<T> data);
    }

    public class DataDelivery : IDataDelivery
    {
        readonly List<object>[] inputs;

        /// <summary>Runs the card once. Each input is one value, a list of values, or null for nothing given.</summary>
        public static DataDelivery Run(ProcessorCardBase card, params object[] given)
        {
            var delivery = new DataDelivery(card, given);
            card.Build(delivery);
            return delivery;
        }

        DataDelivery(ProcessorCardBase card, object[] given)
        {
            var inputSlots = new DataCardSlots();
            var outputSlots = new DataCardSlots();
            card.Register(inputSlots, outputSlots);
            inputs = inputSlots.Select((slot, i) =>
            {
                object value = i < given.Length && given[i] != null ? given[i] : slot.DefaultValue;
                if (value is IEnumerable list && !(value is string))
                    return list.Cast<object>().ToList();
                return value == null ? new List<object>() : new List<object> { value };
            }).ToArray();
            Outputs = new object[outputSlots.Count];
            Messages = card.Log;
        }

        /// <summary>What Build set, by output index.</summary>
        public object[] Outputs { get; }
        public List<string> Messages { get; }

        static T To<T>(object value) => value is T t ? t : (T)Convert.ChangeType(value, typeof(T));

        public bool GetDataItem<T>(int index, ref T destination)
        {
            if (inputs[index].Count == 0)
                return false;
            destination = To<T>(inputs[index][0]);
            return true;
        }

        public bool GetDataList<T>(int index, List<T> destination)
        {
            destination.AddRange(inputs[index].Select(To<T>));
            return inputs[index].Count > 0;
        }

        public void SetDataItem(int index, object data) => Outputs[index] = data;
        public void SetDataList(int index, IEnumerable data) => Outputs[index] = data;
        public void SetDataContainer<T>(int index, DataContainer<T> data) => Outputs[index] = data;
    }
}
