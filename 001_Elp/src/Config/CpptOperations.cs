/*
 * Reads and changes a driver print ticket (cppt) through static helpers that look elements up by
 * name and return 0, an empty string, an empty list or null when an element is missing or has the
 * wrong shape. Elements take three shapes, told apart by casting: features hold Options, each with
 * Name, DisplayName and a Constrained flag, plus a SelectedOption; parameters hold a string Value;
 * properties hold nested properties found with GetProperty. Most readers go through the private
 * lookups GetCpsFeature, GetCpsParameter and GetCapabilitiesCollection. Numeric property values
 * are read as micrometres when converted to screen pixels. Writers change the selected option or a
 * parameter value and, when commit is true, call Validate and pass a non-null result to Commit.
 */
using Canon.IJ.PrinterExtensionLibrary;
using Elp.Defines;
using Elp.Util;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Printing;
using System.Text;

namespace Elp.Config
{
    /// <summary>
    /// CPPT操作の汎用関数群
    /// </summary>
    public static class CpptOperations
    {
        /// <summary>
        /// オプション能力文字列リスト取得
        /// </summary>
        /// <param name="cppt">cppt</param>
        /// <param name="elementName">keyword</param>
        /// <returns>能力一覧</returns>
        [System.CLSCompliant(false)]
        public static List<string> GetCapabilitiesCollectionString(this CanonPrintingPrintTicket cppt, string elementName)
        {
            // GetCapabilitiesCollection returns a new empty list for a null ticket, a missing
            // element or an element that is not a feature, so in those cases the caller gets an
            // empty list either way.
            var optionsCollection = GetCapabilitiesCollection(cppt, elementName);
            if (optionsCollection == null)
            {
                return new List<string>();
            }
            else
            {
                // 制限中でないオプションを返す
                return optionsCollection.Where(opt => !opt.Constrained).Select(opt => opt.DisplayName).ToList();
            }
        }

        /// <summary>
        /// 指定オプション除外コレクション取得
        /// </summary>
        /// <param name="cppt">cppt</param>
        /// <param name="elementName">keyword</param>
        /// <param name="optName">除外NAME</param>
        /// <returns>該当名除外リスト</returns>
        [System.CLSCompliant(false)]
        public static List<string> GetCollectionExcludeFromOptName(this CanonPrintingPrintTicket cppt, string elementName, string optName)
        {
            // 特定のnameを持つオプション除外
            var fromOptList = GetCapabilitiesCollection(cppt, elementName).Where(opt => !opt.Name.Equals(optName)).ToList<CanonPrintSchemaOption>();

            // Options whose Name exactly equals optName are dropped, compared case-sensitively,
            // and every one with that name goes; the rest keep their feature order before the
            // constrained filter below.
            if (fromOptList == null)
            {
                return new List<string>();
            }
            else
            {
                // 制限中でないオプションを返す
                return fromOptList.Where(opt => !opt.Constrained).Select(opt => opt.DisplayName).ToList();
            }
        }

        /// <summary>
        /// 名前（常用漢字）から値を抽出する汎用関数
        /// </summary>
        /// <param name="cppt"></param>
        /// <param name="elementName"></param>
        /// <param name="dispName"></param>
        /// <returns></returns>
        [System.CLSCompliant(false)]
        public static CanonPrintSchemaOption GetAllOption(this CanonPrintingPrintTicket cppt, string elementName , string dispName)
        {
            // Constrained options are not filtered here, so a label the driver currently forbids
            // can still be returned.
            CanonPrintSchemaOption option = null;

            var optionsCollection = GetCapabilitiesCollection(cppt, elementName);
            if(optionsCollection == null)
            {
                return option;
            }
            // String == compares ordinally and case-sensitively, so the label must match character
            // for character.
            var list = optionsCollection.Where(opt => opt.DisplayName == dispName).ToList();
            // An option is returned only for exactly one match: no match gives null, and two
            // options sharing a label also give null.
            if(list.Count == 1)
            {
                return list[0];
            }

            return option;
        }

        /// <summary>
        /// プロパティの値から名前（常用漢字）を抽出
        /// </summary>
        /// <param name="cppt">CPPTオブジェクト</param>
        /// <param name="elementName">elementName</param>
        /// <param name="propName">keyword</param>
        /// <param name="value">値</param>
        /// <returns>値が一致するプロパティの英語名（ない場合は""）</returns>
        [System.CLSCompliant(false)]
        public static string GetOptionPropertyFromValue(this CanonPrintingPrintTicket cppt, string elementName, string propName, int value)
        {
            // The result is the matching option's DisplayName, and it stays empty when no feature
            // exists or no option holds the value.
            string name = string.Empty;

            // data check
            CanonPrintSchemaFeature cpsFeature = GetCpsFeature(cppt, elementName);
            if (cpsFeature == null)
            {
                return name;
            }

            // attribute loop
            foreach (CanonPrintSchemaOption option in cpsFeature.Options)
            {
                // Each option's property is parsed with int.Parse, so a non-empty value that is
                // not an integer throws FormatException instead of being skipped.
                var prop = option.GetProperty(propName);

                // 空文字分岐
                if (prop != null && prop.Value.Count() != 0)
                {
                    // 数値文字列を比較
                    if (int.Parse(prop.Value) == value)
                    {
                        // The loop has no break, so when several options carry the same value the
                        // last one in feature order wins; constrained options are compared too.
                        name = option.DisplayName;
                    }
                }
            }
            return name;
        }

        /// <summary>
        /// プロパティの値からTargetに積準な名前（常用漢字）を抽出
        /// </summary>
        /// <param name="cppt">CPPTオブジェクト</param>
        /// <param name="elementName">elementName</param>
        /// <param name="propName">keyword</param>
        /// <param name="target">比較値</param>
        /// <returns>値が一致するプロパティの英語名（ない場合は""）</returns>
        [System.CLSCompliant(false)]
        public static string GetFitProximateValueNameFromTarget(this CanonPrintingPrintTicket cppt, string elementName, string propName, int target)
        {
            // The result is the label of the option whose value is the largest one not above
            // target.
            string name = string.Empty;
            // Because proximate starts at 0, only values above 0 can be picked. Example: values
            // 100, 200, 300 and target 250 pick 100, then 200, skip 300, and return the label of
            // 200; a target below every value returns an empty string.
            int proximate = 0;
            CanonPrintSchemaFeature cpsFeature = GetCpsFeature(cppt, elementName);
            if (cpsFeature == null)
            {
                return name;
            }

            // attribute loop
            foreach (CanonPrintSchemaOption option in cpsFeature.Options)
            {
                var prop = option.GetProperty(propName);
                if (prop == null)
                {
                    continue;
                }

                bool isInt;
                int value;
                // Values that are not integers are skipped here rather than throwing, unlike the
                // int.Parse readers elsewhere in this class.
                isInt = int.TryParse(prop.Value, out value);

                if (isInt)
                {
                    // The strict "greater than" keeps the first of two options with the same
                    // value.
                    if (prop.Value.Count() != 0 && value <= target && value > proximate)
                    {
                        proximate = value;
                        name = option.DisplayName;
                    }
                }
            }
            return name;
        }

        /// <summary>
        /// 指定プロパティの値（int）を選択中のオプションから取得
        /// </summary>
        /// <param name="cppt">cppt</param>
        /// <param name="elementName">keyword</param>
        /// <param name="propName">keyword</param>
        /// <returns>選択中オプションの値</returns>
        [System.CLSCompliant(false)]
        public static int GetSelectedOptionPropertyInt(this CanonPrintingPrintTicket cppt, string elementName, string propName)
        {
            // Each missing step (feature, selected option, property) returns 0, which callers
            // cannot tell apart from a real value of 0.
            int value = 0;

            var cppsFeature = GetCpsFeature(cppt, elementName);
            if (cppsFeature == null)
            {
                return value;
            }
            var option = cppsFeature.SelectedOption;
            if (option == null)
            {
                return value;
            }
            var prop = option.GetProperty(propName);
            if (prop == null)
            {
                return value;
            }
            // TryParse leaves value at 0 when the text is not an integer, so bad text also reads
            // as 0.
            int.TryParse(prop.Value, out value);

            return value;
        }

        /// <summary>
        /// パラメータタイプの要素を数値で返却
        /// </summary>
        /// <param name="cppt">CPPTオブジェクト</param>
        /// <param name="elementName">入力対象の要素名</param>
        /// <returns>要素値を数値に変換した値</returns>
        [System.CLSCompliant(false)]
        public static int GetParameterValueInt(this CanonPrintingPrintTicket cppt, string elementName)
        {
            // Expects a non-null cppt, since GetCpsParameter calls GetElement on it without a null
            // check.
            int intValue = 0;

            var param = GetCpsParameter(cppt, elementName);
            if (param == null)
            {
                return intValue;
            }

            // Non-numeric or empty parameter text yields 0 here, whereas GetParameterValue throws
            // for the same input.
            int.TryParse(param.Value, out intValue);
            return intValue;
        }

        /// <summary>
        /// アクティブなキーワードからプロパティ値（int）を返却
        /// </summary>
        /// <param name="cppt">CPPTオブジェクト</param>
        /// <param name="elementName">入力対象の要素名</param>
        /// <param name="propName">入力対象のプロパティ名</param>
        /// <returns>Activeなオプションのプロパティ値</returns>
        [System.CLSCompliant(false)]
        public static int GetOptionCurrentPropertyInt(this CanonPrintingPrintTicket cppt, string elementName, string propName)
        {
            // The selected option is found again in the Options list by matching DisplayName, and
            // propName is read from that list entry.
            int intValue = 0;

            if (cppt == null)
            {
                return intValue;
            }

            // 該当項目を持たない場合（用紙ない）
            var element = cppt.GetElement(elementName);
            if (element == null)
            {
                return intValue;
            }
            var cpsFeature = element as CanonPrintSchemaFeature;
            if (cpsFeature == null)
            {
                return intValue;
            }
            // The element is looked up a second time and cast again; cpsFeature supplies the
            // option list and cpsSelect supplies the selected option.
            var cpsSelect = cppt.GetElement(elementName) as CanonPrintSchemaFeature;
            if (cpsSelect == null)
            {
                return intValue;
            }
            var selected = cpsSelect.SelectedOption;
            if (selected == null)
            {
                return intValue;
            }

            foreach (CanonPrintSchemaOption option in cpsFeature.Options)
            {
                // Matching is by display label, so if two options share the selected option's
                // label, the first one in the list is used.
                if (option.DisplayName.Equals(selected.DisplayName))
                {
                    var prop = option.GetProperty(propName);

                    // 空文字分岐
                    if (prop != null && prop.Value.Count() != 0)
                    {
                        // int.Parse throws FormatException on non-numeric text; empty text is
                        // skipped above and leaves 0.
                        intValue = int.Parse(prop.Value);
                    }
                    // Stops at the first label match whether or not it had a value.
                    break;
                }
            }

            return intValue;
        }


        /// <summary>
        /// Retrieve the attribute value (int) from the specified attribute
        /// </summary>
        /// <param name="cppt">CPPTオブジェクト</param>
        /// <param name="elementName">入力対象の要素名</param>
        /// <param name="optDispName">入力対象のオプション表示名</param>
        /// <param name="propName">入力対象のプロパティ名</param>
        /// <returns>指定プロパティの値</returns>
        [System.CLSCompliant(false)]
        public static int GetOptionPropertyInt(this CanonPrintingPrintTicket cppt, string elementName, string optDispName, string propName)
        {
            // Reads propName from the option whose label equals optDispName rather than from the
            // selected option; a missing feature or an unknown label gives 0.
            int intValue = 0;

            // 該当項目を持たない場合（用紙ない）
            var selected = GetCpsFeature(cppt, elementName);
            if (selected == null)
            {
                return intValue;
            }

            foreach (CanonPrintSchemaOption option in selected.Options)
            {
                // The first option in list order with that label is used, and constrained options
                // are included.
                if (option.DisplayName.Equals(optDispName))
                {
                    var prop = option.GetProperty(propName);

                    // 空文字分岐
                    if (prop == null || prop.Value.Count() == 0)
                    {
                        // An empty value leaves the result at 0 instead of reaching int.Parse.
                        break;
                    }
                    intValue = int.Parse(prop.Value);
                    break;
                }
            }

            return intValue;
        }

        /// <summary>
        /// プロパティ値を取得してピクセルに制度変換
        /// </summary>
        /// <param name="cppt">CPPTオブジェクト</param>
        /// <param name="elementName">入力対象エレメント名</param>
        /// <param name="propName">入力対象プロパティ名</param>
        /// <param name="optDispName">入力対象オプション表示名（nullの場合は現在値を取得）</param>
        /// <returns>ピクセル変換したプロパティ値</returns>
        [System.CLSCompliant(false)]
        public static double GetOptionPropertyByPixel(this CanonPrintingPrintTicket cppt, string elementName, string propName, string optDispName = null)
        {
            // The integer result is widened to double before conversion.
            var intValue = 0.0;
            // A null or empty label reads the currently selected option; any other label reads
            // that named option.
            if (string.IsNullOrEmpty(optDispName))
            {
                intValue = CpptOperations.GetOptionCurrentPropertyInt(cppt, elementName, propName);
            }
            else
            {
                intValue = CpptOperations.GetOptionPropertyInt(cppt, elementName, optDispName, propName);
            }
            // The integer property is taken as micrometres and converted to pixels by
            // SizeUnitConvertUtil.
            return SizeUnitConvertUtil.ConvertToPixel(intValue, SizeUnitTypes.Micrometer);
        }

        /// <summary>
        /// 現在選択中の英語名から表示名（常用漢字）取得した文字列を返却
        /// </summary>
        /// <param name="cppt">CPPTオブジェクト</param>
        /// <param name="elementName">入力対象の要素名</param>
        /// <returns>表示名取得した文字列</returns>
        [System.CLSCompliant(false)]
        public static string GetCurrentDispName(this CanonPrintingPrintTicket cppt, string elementName)
        {
            // CPPTオブジェクトがない時
            if (cppt == null)
            {
                // Returns the selected option's display label; every failed step gives an empty
                // string.
                return string.Empty;
            }
            var element = cppt.GetElement(elementName);
            if (element == null)
            {
                return string.Empty;
            }
            // Parameter and property elements that share the name are rejected here, so they also
            // give an empty string.
            if (!(element is CanonPrintSchemaFeature))
            {
                return string.Empty;
            }
            var cpsSelect = cppt.GetElement(elementName) as CanonPrintSchemaFeature;
            if (cpsSelect == null)
            {
                return string.Empty;
            }
            var option = cpsSelect.SelectedOption;
            if (option == null)
            {
                return string.Empty;
            }
            // This returns DisplayName; GetCurrentName below returns Name through the same steps.
            return option.DisplayName;
        }

        /// <summary>
        /// 表示名から現在選択中の英語名の文字列を返却
        /// </summary>
        /// <param name="cppt">CPPTオブジェクト</param>
        /// <param name="elementName">入力対象の要素名</param>
        /// <param name="dispName">表示名</param>
        /// <returns>現在選択中の英語名の文字列</returns>
        [System.CLSCompliant(false)]
        public static string GetNameFromDispName(this CanonPrintingPrintTicket cppt, string elementName, string dispName)
        {
            // Expects a non-null cppt, since GetElement is called on it without a check.
            string name = string.Empty;

            // 該当項目を持たない場合（用紙ない）
            var element = cppt.GetElement(elementName);
            if (element == null)
            {
                return string.Empty;
            }

            var selected = element as CanonPrintSchemaFeature;
            if (selected == null)
            {
                return string.Empty;
            }
            // No break, so when several options share the label, the Name of the last one wins;
            // constrained options are included.
            foreach (var option in selected.Options)
            {
                if (option.DisplayName.Equals(dispName))
                {
                    name = option.Name;
                }
            }
            return name;
        }
        
        /// <summary>
        /// プリンタオプションの表示名（常用漢字）を返却
        /// </summary>
        /// <param name="cppt">CPPTオブジェクト</param>
        /// <param name="elementName">入力対象の要素名</param>
        /// <param name="name">NAME</param>
        /// <returns>表示名取得した文字列</returns>
        [System.CLSCompliant(false)]
        public static string GetDispNameFromName(this CanonPrintingPrintTicket cppt, string elementName, string name)
        {
            // Reverse of GetNameFromDispName: maps an option Name to its label, and also expects a
            // non-null cppt.
            string dispName = string.Empty;

            // 該当項目を持たない場合（用紙ない）
            var element = cppt.GetElement(elementName);
            if (element == null)
            {
                return string.Empty;
            }

            var selected = element as CanonPrintSchemaFeature;
            if (selected == null)
            {
                return string.Empty;
            }
            // Every option is visited, so a duplicated Name resolves to the last one's label; an
            // unknown name leaves the result empty.
            foreach (var option in selected.Options)
            {
                if (option.Name.Equals(name))
                {
                    dispName = option.DisplayName;
                }
            }
            return dispName;
        }

        /// <summary>
        /// 現在選択中の英語名から表示名（常用漢字）取得した文字列を返却
        /// </summary>
        /// <param name="cppt">CPPTオブジェクト</param>
        /// <param name="elementName">入力対象の要素名</param>
        /// <returns>表示名取得した文字列</returns>
        [System.CLSCompliant(false)]
        public static string GetCurrentName(this CanonPrintingPrintTicket cppt, string elementName)
        {
            // CPPTオブジェクトがない時
            if (cppt == null)
            {
                // Same steps as GetCurrentDispName, but the selected option's Name is returned
                // instead of its label.
                return string.Empty;
            }
            var element = cppt.GetElement(elementName);
            if (element == null)
            {
                return string.Empty;
            }
            if (!(element is CanonPrintSchemaFeature))
            {
                return string.Empty;
            }
            var cpsSelect = cppt.GetElement(elementName) as CanonPrintSchemaFeature;
            if (cpsSelect == null)
            {
                return string.Empty;
            }
            var option = cpsSelect.SelectedOption;
            if (option == null)
            {
                return string.Empty;
            }
            // Name is what GetOptionFromName and SetElementSelectOption's optname argument match
            // on.
            return option.Name;
        }

        /// <summary>
        /// cpptから印刷設定を取得する
        /// </summary>
        /// <param name="cppt">cpptオブジェクト</param>
        /// <returns>印刷設定オブジェクト</returns>
        [System.CLSCompliant(false)]
        public static PrintTicket GetCurrentPrintTicket(this CanonPrintingPrintTicket cppt)
        {
            // 現在XMLを用意して
            var xml = cppt.CurrentPrintTicketXml;

            // xmlエンコーダを用意して
            var encoding = Encoding.Unicode;

            // インスタンス化
            return new PrintTicket(new MemoryStream(encoding.GetBytes(xml)));
        }

        /// <summary>
        /// パラメータプロパティ値を取得
        /// </summary>
        /// <param name="cppt">CPPTオブジェクト</param>
        /// <param name="elementName">入力対象の要素名</param>
        /// <param name="propName">入力対象のプロパティ名</param>
        /// <returns>プロパティ値</returns>
        [System.CLSCompliant(false)]
        public static int GetParameterPropertyValue(this CanonPrintingPrintTicket cppt, string elementName, string propName)
        {
            // Reads a property directly on a parameter element; a missing element, a non-parameter
            // element or a missing property gives 0.
            int value = 0;

            // 該当項目を持たない場合（用紙ない）
            var element = cppt.GetElement(elementName);
            if (element == null)
            {
                return value;
            }
            var parameter = element as CanonPrintSchemaParameter;
            if (parameter == null)
            {
                return value;
            }
            var prop = parameter.GetProperty(propName);
            if (prop == null)
            {
                return value;
            }
            // int.Parse throws FormatException when the property text is empty or not an integer.
            value = int.Parse(prop.Value);

            return value;
        }

        /// <summary>
        /// パラメータValueを取得
        /// </summary>
        /// <param name="cppt">CPPTオブジェクト</param>
        /// <param name="elementName">入力対象の要素名</param>
        /// <returns>Value</returns>
        [System.CLSCompliant(false)]
        public static int GetParameterValue(this CanonPrintingPrintTicket cppt, string elementName)
        {
            // Unlike GetParameterValueInt, a missing element or a non-parameter returns 0 while
            // bad text throws.
            int value = 0;

            // 該当項目を持たない場合（用紙ない）
            var element = cppt.GetElement(elementName);
            if (element == null)
            {
                return value;
            }
            var parameter = element as CanonPrintSchemaParameter;
            if (parameter == null)
            {
                return value;
            }
            // parameter.Value is parsed with int.Parse, so empty or non-numeric text throws
            // instead of giving 0.
            value = int.Parse(parameter.Value);

            return value;
        }

        /// <summary>
        /// プロパティ値を取得
        /// </summary>
        /// <param name="cppt">CPPTオブジェクト</param>
        /// <param name="elementName">入力対象の要素名</param>
        /// <param name="propName">入力対象のプロパティ名</param>
        /// <returns>値</returns>
        [System.CLSCompliant(false)]
        public static int GetPropertyValue(this CanonPrintingPrintTicket cppt, string elementName, string propName)
        {
            // Reads from an element of the third shape, CanonPrintSchemaProperty; a feature or
            // parameter with this name gives 0.
            int value = 0;

            var element = cppt.GetElement(elementName);
            if (element == null)
            {
                return value;
            }
            var feature = element as CanonPrintSchemaProperty;
            if (feature == null)
            {
                return value;
            }
            var prop = feature.GetProperty(propName);
            if (prop == null)
            {
                return value;
            }
            // int.Parse throws on empty or non-numeric text.
            value = int.Parse(prop.Value);

            return value;
        }

        /// <summary>
        /// プロパティ値を取得
        /// </summary>
        /// <param name="cppt">CPPTオブジェクト</param>
        /// <param name="elementName">入力対象の要素名</param>
        /// <param name="scoredPropName">入力対象のキーワードを囲む名前</param>
        /// <param name="propName">入力対象のプロパティ名</param>
        /// <returns>値</returns>
        [System.CLSCompliant(false)]
        public static int GetPropertyValue(this CanonPrintingPrintTicket cppt, string elementName, string scoredPropName, string propName)
        {
            // Two-level lookup: the scoredPropName property is fetched on the element, then
            // propName is fetched inside it; a miss at either level gives 0.
            int value = 0;

            var element = cppt.GetElement(elementName);
            if (element == null)
            {
                return value;
            }
            var feature = element as CanonPrintSchemaProperty;
            if (feature == null)
            {
                return value;
            }
            var scoredProp = feature.GetProperty(scoredPropName);
            if (scoredProp == null)
            {
                return value;
            }
            // The nested property is found with GetProperty on the outer property, not on the
            // element.
            var prop = scoredProp.GetProperty(propName);
            if (prop == null)
            {
                return value;
            }

            // int.Parse throws on empty or non-numeric text at the inner level.
            value = int.Parse(prop.Value);

            return value;
        }

        /// <summary>
        ///  プロパティ値を取得
        /// </summary>
        /// <param name="cppt">CPPTオブジェクト</param>
        /// <param name="elementName">入力対象の要素名</param>
        /// <param name="propName">入力対象のプロパティ名</param>
        /// <returns>値</returns>
        [System.CLSCompliant(false)]
        public static string GetPropertyValueString(this CanonPrintingPrintTicket cppt, string elementName, string propName)
        {
            // Returns the property text unparsed, so empty or non-numeric text comes back as it
            // is; every miss gives an empty string.
            var element = cppt.GetElement(elementName);
            if (element == null)
            {
                return string.Empty;
            }
            var feature = element as CanonPrintSchemaProperty;
            if (feature == null)
            {
                return string.Empty;
            }
            var prop = feature.GetProperty(propName);
            if (prop == null)
            {
                return string.Empty;
            }

            return prop.Value;
        }
        /// <summary>
        /// プロパティ値を取得してピクセルに制度変換
        /// </summary>
        /// <param name="cppt">CPPTオブジェクト</param>
        /// <param name="elementName">入力対象エレメント名</param>
        /// <param name="propName">入力対象プロパティ名</param>
        /// <param name="scoredPropName">入力対象のキーワードを囲む名前（空白の場合取得時でない）</param>
        /// <returns>ピクセル変換したプロパティ値</returns>
        [System.CLSCompliant(false)]
        public static double GetPropertyValueByPixel(this CanonPrintingPrintTicket cppt, string elementName, string propName, string scoredPropName = null)
        {
            // The integer result is widened to double before conversion.
            var intValue = 0.0;
            // A null or empty scoredPropName reads propName directly on the element; otherwise
            // propName is read inside the scoredPropName property.
            if (string.IsNullOrEmpty(scoredPropName))
            {
                intValue = CpptOperations.GetPropertyValue(cppt, elementName, propName);
            }
            else
            {
                intValue = CpptOperations.GetPropertyValue(cppt, elementName, scoredPropName, propName);
            }
            // The value is taken as micrometres; a miss gives 0 before conversion.
            return SizeUnitConvertUtil.ConvertToPixel(intValue, SizeUnitTypes.Micrometer);
        }

        /// <summary>
        /// エレメントに対してオプションを設定する（キーワード）
        /// 二つの引数のどちらがかを引数にとる必要がある。
        /// </summary>
        /// <param name="cppt">CPPTオブジェクト</param>
        /// <param name="elementName">キーワード</param>
        /// <param name="optstr">表示名文字列</param>
        /// <param name="optname">オプション名</param>
        /// <param name="commit">確定ファラグ（既定値true）</param>
        [System.CLSCompliant(false)]
        public static void SetElementSelectOption(this CanonPrintingPrintTicket cppt, string elementName, string optstr, string optname = null, bool commit = true)
        {
            // optstr wins whenever it is not null, and optname is then ignored; only when optstr
            // is null is optname used.
            CanonPrintSchemaOption tagOption = null;

            // 表示文字列が指定された場合
            if (optstr != null)
            {
                // The first option whose label equals optstr is chosen, including constrained
                // options.
                tagOption = CpptOperations.GetOptionFromDispName(cppt, elementName, optstr);
            }
            else
            {
                // GetOptionFromName does not check cppt for null, so this branch needs a non-null
                // ticket.
                tagOption = CpptOperations.GetOptionFromName(cppt, elementName, optname);
            }

            // nullのときは未対応機種用で処理しない
            if (tagOption == null)
            {
                // With no matching option, the ticket is left unchanged and nothing is validated
                // or committed.
                return;
            }

            // Passing a CanonPrintSchemaOption as the third argument selects the private overload,
            // since an option cannot convert to string.
            CpptOperations.SetElementSelectOption(cppt, elementName, tagOption, commit);
        }

        /// <summary>
        /// エレメントに対してオプションを設定する（プロパティ値）
        /// </summary>
        /// <param name="cppt">CPPTオブジェクト</param>
        /// <param name="elementName">キーワード</param>
        /// <param name="propValue">値</param>
        /// <param name="commit">確定ファラグ（既定値true）</param>
        [System.CLSCompliant(false)]
        public static void SetElementProperty(this CanonPrintingPrintTicket cppt, string elementName, int propValue, bool commit = true)
        {
            // パラメータタイプに値を設定して確定
            var param = cppt.GetElement(elementName);
            // Expects a non-null cppt; a missing element or a non-parameter returns without any
            // change.
            if (param == null)
            {
                return;
            }
            var dsParam = param as CanonPrintSchemaParameter;
            if (dsParam == null)
            {
                return;
            }
            // The integer is stored as its decimal text, which GetParameterValue and
            // GetParameterValueInt parse back.
            dsParam.Value = propValue.ToString();
            // With commit false the value is written to the element, but Validate and Commit are
            // not called.
            if (commit)
            {
                var returnValue = cppt.Validate();
                // Only a non-null Validate result is passed to Commit; a null result leaves the
                // ticket uncommitted.
                if (returnValue != null)
                {
                    cppt.Commit(returnValue);
                }
            }
        }

        /// <summary>
        /// 品質モード（きめ細かい等）取得
        /// </summary>
        /// <param name="cppt">CPPTオブジェクト</param>
        /// <returns>品質モード名前（動的条件）</returns>
        [System.CLSCompliant(false)]
        public static string GetIsQualityMode(this CanonPrintingPrintTicket cppt)
        {
            // きめ細かい品質モード系文字定数
            string txtqualityMode = string.Empty;

            // Always reads the fixed PAGE_OUTPUT_QUALITY element and expects a non-null cppt; a
            // missing or non-feature element gives an empty string.
            var element = cppt.GetElement(CPPTDefine.PAGE_OUTPUT_QUALITY);
            if (element == null)
            {
                return string.Empty;
            }
            var cpsFeature = element as CanonPrintSchemaFeature;
            if (cpsFeature == null)
            {
                return string.Empty;
            }

            // Walks CPPTDefine.QUALITY_MODE_ORDER in its own order and returns the first mode name
            // that the feature offers as an unconstrained option. Example: if the order lists X
            // then Y, and the feature has X only as a constrained option and Y unconstrained, Y is
            // returned. When none qualify, FirstOrDefault gives null rather than an empty string.
            var qImageKind = CPPTDefine.QUALITY_MODE_ORDER
                .Where(quality => !string.IsNullOrEmpty
                    (
                        cpsFeature.Options.Where(opt => opt.Name.Equals(quality) && !opt.Constrained).Select(opt => opt.Name).FirstOrDefault()

                    )
                ).FirstOrDefault();

            return qImageKind;
        }

        /// <summary>
        /// 制限値の取得
        /// </summary>
        /// <param name="cppt">CPPTオブジェクト</param>
        /// <param name="elementName">キーワード</param>
        /// <param name="optionName">オプション名</param>
        /// <returns>フラグ</returns>
        [System.CLSCompliant(false)]
        public static bool GetConstrainedValue(this CanonPrintingPrintTicket cppt, string elementName, string optionName)
        {
            // Returns true only when an option with this Name exists and is not constrained, so a
            // missing option and a constrained option both give false.
            CanonPrintSchemaOption tagOption = CpptOperations.GetOptionFromName(cppt, elementName, optionName);
            if (tagOption == null)
            {
                return false;
            }
            return !tagOption.Constrained;
        }

        /// <summary>
        /// フィーチャーの有無を取得
        /// </summary>
        /// <param name="cppt">CPPTオブジェクト</param>
        /// <param name="elementName">キーワード</param>
        /// <returns>有無フラグ</returns>
        [System.CLSCompliant(false)]
        public static bool IsExistFeature(this CanonPrintingPrintTicket cppt, string elementName)
        {
            // True only when the element exists and is a feature; a parameter or property with the
            // same name gives false.
            var feature = CpptOperations.GetCpsFeature(cppt, elementName);

            if (feature == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// パラメータの有無を取得
        /// </summary>
        /// <param name="cppt">CPPTオブジェクト</param>
        /// <param name="elementName">キーワード</param>
        /// <returns>有無フラグ</returns>
        [System.CLSCompliant(false)]
        public static bool IsExistParameter(this CanonPrintingPrintTicket cppt, string elementName)
        {
            // Needs a non-null cppt, since GetCpsParameter does not check it; a feature with the
            // same name gives false.
            var param = CpptOperations.GetCpsParameter(cppt, elementName);

            if (param == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// オプション一覧の取得
        /// </summary>
        /// <param name="cppt">CPPTオブジェクト</param>
        /// <param name="elementName">キーワード</param>
        /// <returns>オプションコレクション</returns>
        private static List<CanonPrintSchemaOption> GetCapabilitiesCollection(CanonPrintingPrintTicket cppt, string elementName)
        {
            // A null ticket or a missing element gives a new empty list, so callers can enumerate
            // without a null check.
            List<CanonPrintSchemaOption> options = new List<CanonPrintSchemaOption>();

            // NULL時等のエラー対策
            if (cppt == null)
            {
                return options;
            }
            var element = cppt.GetElement(elementName);
            if (element == null)
            {
                return options;
            }

            // Non-feature elements become an empty list inside SchemaToOption.
            options = CpptOperations.SchemaToOption(element);
            return options;
        }

        /// <summary>
        /// スキーマからオプションコレクション取得
        /// </summary>
        /// <param name="cps">スキーマ</param>
        /// <returns>オプションコレクション</returns>
        private static List<CanonPrintSchemaOption> SchemaToOption(ICanonPrintSchema cps)
        {
            // Starts from an empty list so a null schema or a non-feature returns something
            // enumerable.
            List<CanonPrintSchemaOption> options = new List<CanonPrintSchemaOption>();

            // NULL時エラー対策
            if (cps == null)
            {
                return options;
            }
            // Only features carry options; parameters and properties fail this cast.
            var cpsFeature = cps as CanonPrintSchemaFeature;
            if (cpsFeature == null)
            {
                return options;
            }
            // The feature's own Options value is returned as it is.
            options = cpsFeature.Options;

            return options;
        }

        /// <summary>
        /// 元のCPPTにオプション設定
        /// </summary>
        /// <param name="cppt">CPPTオブジェクト</param>
        /// <param name="elementName">キーワード</param>
        /// <param name="opt">オプション</param>
        /// <param name="commit">確定フラグ</param>
        private static void SetElementSelectOption(CanonPrintingPrintTicket cppt, string elementName, CanonPrintSchemaOption opt, bool commit)
        {
            // 元のCPPTにセットする必要あり
            var cpsSelect = cppt.GetElement(elementName) as CanonPrintSchemaFeature;
            // A missing or non-feature element returns before the commit step, so nothing is
            // validated.
            if (cpsSelect == null)
            {
                return;
            }
            // A null option skips the selection, but Validate and Commit still run when commit is
            // true.
            if (opt != null)
            {
                cpsSelect.SelectedOption = opt;
            }

            if (commit)
            {
                // Commit receives the result of Validate, and only when it is not null.
                var returnValue = cppt.Validate();
                if (returnValue != null)
                {
                    cppt.Commit(returnValue);
                }
            }
        }

        /// <summary>
        /// 表示名からオプション取得
        /// </summary>
        /// <param name="cppt">CPPTオブジェクト</param>
        /// <param name="elementName">キーワード</param>
        /// <param name="optDispName">表示名</param>
        /// <returns>オプション</returns>
        private static CanonPrintSchemaOption GetOptionFromDispName(CanonPrintingPrintTicket cppt, string elementName, string optDispName)
        {
            // Returns the first option whose label equals optDispName, or null for a null ticket,
            // a missing element or a non-feature.
            CanonPrintSchemaOption returnValue = null;

            // NULL時等のエラー対策
            if (cppt == null)
            {
                return returnValue;
            }
            var element = cppt.GetElement(elementName);
            if (element == null)
            {
                return returnValue;
            }
            var cpsFeature = element as CanonPrintSchemaFeature;
            if (cpsFeature == null)
            {
                return returnValue;
            }
            foreach (CanonPrintSchemaOption option in cpsFeature.Options)
            {
                // Breaking here means the first label match wins, while GetNameFromDispName keeps
                // the last.
                if (option.DisplayName.Equals(optDispName))
                {
                    returnValue = option;
                    break;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// オプション名からオプション取得
        /// </summary>
        /// <param name="cppt">CPPTオブジェクト</param>
        /// <param name="elementName">キーワード</param>
        /// <param name="optName">オプション名</param>
        /// <returns>オプション</returns>
        private static CanonPrintSchemaOption GetOptionFromName(CanonPrintingPrintTicket cppt, string elementName, string optName)
        {
            // Expects a non-null cppt, since GetElement is called without a check.
            CanonPrintSchemaOption returnValue = null;

            var element = cppt.GetElement(elementName);
            if (element == null)
            {
                return returnValue;
            }
            var cpsFeature = element as CanonPrintSchemaFeature;
            if (cpsFeature == null)
            {
                return returnValue;
            }
            foreach (CanonPrintSchemaOption option in cpsFeature.Options)
            {
                // The comparison is exact and case-sensitive on Name, and the break keeps the
                // first match.
                if (option.Name.Equals(optName))
                {
                    returnValue = option;
                    break;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// 要素名からCpsFeatureを取得
        /// </summary>
        /// <param name="cppt">CPPTオブジェクト</param>
        /// <param name="elementName">キーワード</param>
        /// <returns>CpsFeature</returns>
        private static CanonPrintSchemaFeature GetCpsFeature(CanonPrintingPrintTicket cppt, string elementName)
        {
            // Shared feature lookup: null for a null ticket, a missing element or an element of
            // another shape.
            CanonPrintSchemaFeature returnValue = null;

            if (cppt == null)
            {
                return returnValue;
            }
            var element = cppt.GetElement(elementName);
            if (element != null)
            {
                // The as cast yields null instead of throwing when the element is a parameter or
                // property.
                returnValue = element as CanonPrintSchemaFeature;
            }

            return returnValue;
        }

        /// <summary>
        /// 要素名からCpsParameterを取得
        /// </summary>
        /// <param name="cppt">CPPTオブジェクト</param>
        /// <param name="elementName">キーワード</param>
        /// <returns>CPSParameter</returns>
        private static CanonPrintSchemaParameter GetCpsParameter(CanonPrintingPrintTicket cppt, string elementName)
        {
            // Parameter counterpart of GetCpsFeature; it has no null check on cppt, so callers
            // must pass a ticket.
            CanonPrintSchemaParameter returnValue = null;

            var element = cppt.GetElement(elementName);
            if (element != null)
            {
                // The as cast yields null for features and properties, which callers treat as "not
                // present".
                returnValue = element as CanonPrintSchemaParameter;
            }

            return returnValue;
        }
    }
}
