/*
 * Declares the contracts for a provider of labelled class data. The provider reports progress and
 * completion through events. It offers asynchronous unmarking, rearranging, display and automatic
 * marking of data, and it groups data into IClassInfoGroup items. It also computes a per-group
 * parameter for a classifier and its settings.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JalvaRel.PdExpert;

namespace Classification
{
    public enum ClassInfoProviderOption
    {
        AllData,
        TrainingData
    }

    public interface IClassInfoProvider : IProgress
    {
        Task Unmark(ClassInfoProviderContext context, string sourcePath, Action secondStage);

        Task RearrangeData(ClassInfoProviderContext context, string sourcePath, string targetPath, Action secondStage);

        Task<object> Display(IClassInfoGroup group, IClassifier classifier, object currentControl);

        int CalculateParameter(IClassifier classifier, IClassInfoGroup group, ClassifierSettings settings);

        IEnumerable<IClassInfoGroup> GetClassInfoGroups(ClassInfoProviderContext context);

        Task AutoMark(ClassInfoProviderContext context);

        string Name { get; }
    }

    public delegate void OperationProviderEventHandler(object sender, OperationProviderEventArgs e);

    public interface IProgress
    {
        event OperationProviderEventHandler Progress;

        event EventHandler Done;
    }
}
