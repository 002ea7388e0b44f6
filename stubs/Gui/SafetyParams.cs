// Stand-in for the host's safety-message catalogue (DD.FM.Architecture.SafetyParams.SafetyMessages):
// it reads the safety data of a device parameter model into dictionaries keyed by category id and by
// parameter id. Data read from the model:
//   configuration "SafetyCategories": one parameter a category, attributes Type (DANGER, WARNING,
//     CAUTION, NOTICE), Title, StatementOfConsequence;
//   group "SafetyParameterGroup": the safety parameters, each with attributes SafetyCategory (a category
//     id), StatementOfHazard, StatementOfAvoidance.
using System;
using System.Collections.Generic;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace DD.FM.Architecture.SafetyParams
{
    public class SafetyMessages
    {
        public enum eSafetyCategoryType { DANGER, WARNING, CAUTION, NOTICE }

        public class SafetyCategory
        {
            public string Id;
            public eSafetyCategoryType Type;
            public string Title;
            public string StatementOfConsequence;
        }

        public class SafetyParameter
        {
            public string Id;
            public SafetyCategory Category;
            public string StatementOfHazard;
            public string StatementOfAvoidance;
        }

        public Dictionary<string, SafetyCategory> SafetyCategories { get; } = new Dictionary<string, SafetyCategory>();
        public Dictionary<string, SafetyParameter> SafetyParameters { get; } = new Dictionary<string, SafetyParameter>();

        /// <summary>Refills both dictionaries from the model's safety data; a model without it leaves them empty.</summary>
        public void FillSafetyDictionaries(IModel device)
        {
            SafetyCategories.Clear();
            SafetyParameters.Clear();
            if (device == null) return;

            var categories = device.GetConfiguration("SafetyCategories");
            if (categories != null)
            {
                foreach (IParameter p in categories.GetParameters())
                {
                    SafetyCategories[p.Id] = new SafetyCategory
                    {
                        Id = p.Id,
                        Type = (eSafetyCategoryType)Enum.Parse(typeof(eSafetyCategoryType), Text(p, "Type"), true),
                        Title = Text(p, "Title"),
                        StatementOfConsequence = Text(p, "StatementOfConsequence"),
                    };
                }
            }

            var group = device.GetGroup("SafetyParameterGroup");
            if (group == null) return;
            foreach (IParameter p in group.GetParameters())
            {
                SafetyCategory category;
                SafetyCategories.TryGetValue(Text(p, "SafetyCategory"), out category);
                SafetyParameters[p.Id] = new SafetyParameter
                {
                    Id = p.Id,
                    Category = category,
                    StatementOfHazard = Text(p, "StatementOfHazard"),
                    StatementOfAvoidance = Text(p, "StatementOfAvoidance"),
                };
            }
        }

        private static string Text(IParameter p, string attributeId)
        {
            var a = p.GetAttribute(attributeId);
            return a == null ? "" : a.AsString();
        }
    }
}
