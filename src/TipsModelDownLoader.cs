/*
 * Downloads the tips model JSON, removes line breaks and returns the dictionary's values as a list
 * of Tipsmodel.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UniRx;
using System.Linq;
using UnityEngine;
using Datapool.Staticdata;

public class TipsModelDownLoader
{
    private static readonly string url = "http://downloads.example/download/Tipsmodel.json";

    public static IObservable<List<Tipsmodel>> GetTipsModels()
    {
        IObservable<WWW> tipsModelData = ObservableWWW.GetWWW(url);

        return tipsModelData.Select(
            www =>
            {
                // Removes only Environment.NewLine sequences, which depend on the platform running
                // the code.
                var json = www.text.Replace(Environment.NewLine, string.Empty);
                var modelData = JsonConvert.DeserializeObject<Dictionary<string, Tipsmodel>>(json);
                return modelData.Values.ToList();
            });
    }
}
