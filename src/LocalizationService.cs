/*
 * Loads translation texts and, for locales that need it, swaps TextMeshPro fonts and materials at
 * runtime. InitMiniLocalization parses a small text asset from Configurations.MiniLoca for early
 * screens. InitLocalization later loads the language configuration and the full text file from
 * asset bundles, then InitFontAssets loads fonts before their materials and fills the name maps.
 * DoFontReplacement and GetMaterialReplacement read those static maps and caches, so they depend
 * on that load having finished. ConvertPriceString substitutes characters using the table built
 * from the same configuration.
 */
using System;
using System.Collections.Generic;
using Core.Localization;
using TMPro;
using UnityEngine;

namespace PELSALIA.AoK
{
    public static class LocalizationService
    {
        private const string kDefaultLanguageCodeIso639_1 = "en";
        
        private const string kDefaultLanguageCodeIso639_2 = "en_US";

        private const float FONT_AUTO_SIZING_MIN = 18f;
        
        public enum LocalizationStatus
        {
            NoLoca,
            MiniLoca,
            CompleteLoca
        }
        
        /// <summary>
        /// Moves from NoLoca to MiniLoca after InitMiniLocalization, and to CompleteLoca only when
        /// the full load resolves; a rejected load leaves it unchanged.
        /// </summary>
        public static LocalizationStatus Status { get; private set; } = LocalizationStatus.NoLoca;

        /// <summary>
        /// Null until InitLocalization gets the configuration, and reset to null when that load
        /// fails; InitFontAssets and PreloadFonts read it.
        /// </summary>
        private static AvailableLanguagesConfiguration config;

        /// <summary>
        /// Null when the active locale has no font replacement; DoFontReplacement then returns
        /// false without changing anything.
        /// </summary>
        private static AvailableLanguagesConfiguration.FontReplacementSettings replacementSettings;

        /// <summary>
        /// Maps a configured font name to the name of the font actually used; these are identity
        /// entries when no replacement is active.
        /// </summary>
        private static readonly Dictionary<string, string> mappedFontNames = new Dictionary<string, string>(3);

        /// <summary>
        /// Maps a material name, or in replacement mode the configured font name joined with a
        /// material suffix, to the suffix that is looked up under the active font.
        /// </summary>
        private static readonly Dictionary<string, string> mappedFontMaterialNames = new Dictionary<string, string>(15);

        /// <summary>
        /// Fonts and materials loaded by InitFontAssets, keyed by requested asset name and by
        /// material name respectively.
        /// </summary>
        private static readonly Dictionary<string, TMP_FontAsset> loadedFonts    = new Dictionary<string, TMP_FontAsset>();
        private static readonly Dictionary<string, Material>      loadedMaterials= new Dictionary<string, Material>();

        /// <summary>
        /// Clones made by GetMaterialReplacement, keyed by target font name plus original material
        /// name, so each pair is built once.
        /// </summary>
        private static readonly Dictionary<string, Material> generatedMaterials = new Dictionary<string, Material>();

        /// <summary>
        /// Character to replacement string, filled from config.CurrencyReplacements by
        /// InitCharacterReplacements.
        /// </summary>
        private static readonly Dictionary<char, string> characterReplacements = new Dictionary<char, string>(1);

        /// <summary>
        /// Fonts loaded by LoadCurrencyFont, kept apart from loadedFonts.
        /// </summary>
        private static List<TMP_FontAsset> loadedFallbackFontAssets;

        /// <summary>
        /// Shader property IDs, -1 until GetMaterialReplacement first looks them up.
        /// </summary>
        private static int shaderOutlineWidthId = -1;
        private static int shaderFaceDilateId   = -1;

        /// <summary>
        /// Initialize loca service with localization from Resources (for common cases)
        /// </summary>
        public static IPromise InitMiniLocalization()
        {
            LoadingService.SetCurrentState(InitializationStep.MiniLoca);

            Promise returnPromise = new Promise();

            // An empty list rejects at once and leaves Status at NoLoca.
            if (Configurations.MiniLoca.Length == 0)
            {
                returnPromise.Reject(new MissingMemberException("Not a single mini-loca is available"));
                return returnPromise;
            }

            string languageCode = LocaleService.GetLanguageCode();

            TextAsset miniLocaAsset    = null;
            TextAsset miniLocaFallback = null;
            // Takes the first asset whose name ends with the language code and stops, remembering
            // along the way the last asset ending with the default code. For example, "de" over
            // [loca_en, loca_de] first sets the fallback to loca_en, then picks loca_de.
            for (int i = 0; i < Configurations.MiniLoca.Length; i++)
            {
                TextAsset miniLoca = Configurations.MiniLoca[i];
                if (miniLoca.name.EndsWith(languageCode))
                {
                    miniLocaAsset = miniLoca;
                    break;
                }

                if (miniLoca.name.EndsWith(kDefaultLanguageCodeIso639_1))
                {
                    miniLocaFallback = miniLoca;
                }
            }

            // The default-language asset is used only when no exact match was found.
            if (miniLocaAsset == null && miniLocaFallback != null)
            {
                miniLocaAsset = miniLocaFallback;
            }

            // This runs synchronously, so the promise is already resolved when it is returned.
            ParseLoadedLocaFile(miniLocaAsset);

            Status = LocalizationStatus.MiniLoca;

            returnPromise.Resolve();
            return returnPromise;
        }

        /// <summary>
        /// Initialize localization service with complete Localization
        /// </summary>
        public static IPromise InitLocalization()
        {
            LoadingService.SetCurrentState(InitializationStep.Localization);

            return InitLocalization(LocaleService.GetLocaleCode());
        }

        /// <summary>
        /// Loads the language configuration and settles the locale code, then loads and parses the
        /// text file and the fonts; returnPromise is passed down and settled by LoadLocaFile or
        /// InitFontAssets.
        /// </summary>
        public static IPromise InitLocalization(string localeCode)
        {
            Promise returnPromise = new Promise();

            AssetBundleService.Get<AvailableLanguagesConfiguration>("AvailableLanguages")
                              .Then(configuration =>
                                    {
                                        config = configuration;

                                        if (!config.IsLanguageAvailable(localeCode))
                                        {
                                            // target the fallback sub language if available instead
                                            localeCode = configuration.GetAlternativeLocaleCode(LocaleService.GetLanguageCode());
                                        }

                                        // Must be set before LoadLocaFile, because InitFontAssets
                                        // chooses its branch from it.
                                        replacementSettings = config.GetReplacementSettings(localeCode);

                                        // Reads config.CurrencyReplacements, so it runs only on
                                        // the path where the configuration loaded.
                                        InitCharacterReplacements();
                                        LoadLocaFile(localeCode, returnPromise);
                                    }, exception =>
                                    {
                                        GGLog.LogWarning("Can not load configuration for available languages, falling back to en_US", LogMessageType.Localization);

                                        // With config cleared here, InitFontAssets rejects
                                        // returnPromise after the en_US text has been parsed, so
                                        // Localize holds en_US texts while Status stays where it
                                        // was.
                                        localeCode           = kDefaultLanguageCodeIso639_2;
                                        config               = null;
                                        replacementSettings  = null;

                                        LoadLocaFile(localeCode, returnPromise);
                                    });

            // Registered on the promise handed down, so Status changes only when the text file and
            // every font and material have loaded.
            returnPromise.Then(() => Status = LocalizationStatus.CompleteLoca);
            
            return returnPromise;

        }

        /// <summary>
        /// Pre-caches every possible font and material required for a game lifetime
        /// </summary>
        public static IPromise PreloadFonts()
        {
            // Requests the three default fonts and needs config to be set already. The loaded
            // assets are not kept here, and the promise resolves whether the loads succeed or
            // fail, so a failed font load does not reject it.
            Promise returnPromise = new Promise();

            // font Assets
            IPromise<TMP_FontAsset>[] fontPromises =
            {
                // default fonts
                AssetBundleService.Get<TMP_FontAsset>(config.CoreSansFontName),
                AssetBundleService.Get<TMP_FontAsset>(config.FrutigerFontName),
                AssetBundleService.Get<TMP_FontAsset>(config.RockFontName)
            };

            Promise<TMP_FontAsset>.All(fontPromises).Then(list =>
            {
                returnPromise.Resolve();
            }, exception =>
            {
                returnPromise.Resolve();
            });

            return returnPromise;
        }



        /// <summary>
        /// Loads the text asset named by the locale code. On success it parses the text and
        /// continues with the fonts; on failure it logs a warning and rejects the forwarded
        /// promise, so no fonts are loaded.
        /// </summary>
        private static void LoadLocaFile(string assetName, Promise forwardedPromise)
        {
            AssetBundleService.Get<TextAsset>(assetName).Then((arg) =>
            {
                ParseLoadedLocaFile(arg);
                InitFontAssets(forwardedPromise);

            }, (obj) =>
            {
                GGLog.LogWarning("Can't load language: " + assetName + " --> " + obj.Message, LogMessageType.Localization);
                forwardedPromise.Reject(obj);

            });
        }
        
        /// <summary>
        /// Clears every cache, then loads the fonts and, once all of them are in, their materials.
        /// It resolves the forwarded promise when both stages finish, or rejects on the first
        /// failure. Materials wait for the fonts because LoadMaterials reads loadedFonts for the "
        /// Material" suffix. The name maps are filled synchronously after the loads start, so they
        /// are ready when this method returns even while assets are still loading.
        /// </summary>
        private static void InitFontAssets(Promise forwardedPromise)
        {
            if (config == null)
            {
                forwardedPromise.Reject(new Exception("Configuration is not set"));
                return;
            }
            
            // Clearing makes a repeated call start from empty maps rather than mixing in entries
            // from an earlier locale.
            mappedFontNames.Clear();
            mappedFontMaterialNames.Clear();
            
            loadedFonts.Clear();
            loadedMaterials.Clear();
            generatedMaterials.Clear();
            
            // The list is emptied rather than replaced, and stays null until the first currency
            // font arrives.
            if (loadedFallbackFontAssets != null)
            {
                loadedFallbackFontAssets.Clear();
            }
            
            // overall promise is probably unneeded, but might be needed at some point in the future
            if (replacementSettings == null)
            {
                // Without replacement settings, the configured fonts themselves are loaded, plus
                // the currency font.
                Promise.All(
                    LoadFont(config.CoreSansFontName),
                    LoadFont(config.FrutigerFontName),
                    LoadFont(config.RockFontName),
                    LoadCurrencyFont(config.CurrencyFontName))
                       .Then(() =>
                            {
                                Promise.All(
                                    LoadMaterials(config.CoreSansFontName, config.CoreSans_Materials),
                                    LoadMaterials(config.FrutigerFontName, config.Frutiger_Materials),
                                    LoadMaterials(config.RockFontName,     config.Rock_Materials)
                                           )
                                       .Then(() =>
                                        {
                                            forwardedPromise.Resolve();

                                        }, forwardedPromise.Reject);
                            }, forwardedPromise.Reject);
                
                // map all input fonts to active system counterparts
                mappedFontNames[config.CoreSansFontName]= config.CoreSansFontName;
                // Identity entries, so lookups by configured names still resolve to the same
                // names.
                mappedFontNames[config.FrutigerFontName]= config.FrutigerFontName;
                mappedFontNames[config.RockFontName]    = config.RockFontName;

                // all input materials to the according active system materials fonts
                for (int j = 0; j < config.CoreSans_Materials.Length; j++)
                {
                    // Here the keys are bare material suffixes, unlike the replacement path below,
                    // which prefixes them with the configured font name.
                    mappedFontMaterialNames[config.CoreSans_Materials[j]] = config.CoreSans_Materials[j];
                }

                for (int j = 0; j < config.Frutiger_Materials.Length; j++)
                {
                    mappedFontMaterialNames[config.Frutiger_Materials[j]] = config.Frutiger_Materials[j];
                }

                for (int j = 0; j < config.Rock_Materials.Length; j++)
                {
                    mappedFontMaterialNames[config.Rock_Materials[j]] = config.Rock_Materials[j];
                }

                return;
            }

            // overall promise is probably unneeded, but might be needed at some point in the future
            Promise.All(
                          LoadFont(replacementSettings.CoreSans_FontName),
                          LoadFont(replacementSettings.Frutiger_FontName),
                          LoadFont(replacementSettings.Rock_FontName),
                          LoadCurrencyFont(config.CurrencyFontName))
                   .Then(() =>
                        {
                            // These are the same two stages as above, but with the replacement
                            // fonts and their material suffixes; the currency font comes from the
                            // configuration in both branches.
                            Promise.All(
                                          LoadMaterials(replacementSettings.CoreSans_FontName,
                                                        replacementSettings.CoreSans_Materials),
                                          LoadMaterials(replacementSettings.Frutiger_FontName,
                                                        replacementSettings.Frutiger_Materials),
                                          LoadMaterials(replacementSettings.Rock_FontName,
                                                        replacementSettings.Rock_Materials)
                                         )
                                   .Then(() => { forwardedPromise.Resolve(); },
                                         forwardedPromise.Reject);
                        },
                         forwardedPromise.Reject);

            // map all input fonts to active system counterparts
            mappedFontNames[config.CoreSansFontName]= replacementSettings.CoreSans_FontName;
            // Each configured font name points at its replacement, which is the key under which
            // LoadFont stored the asset.
            mappedFontNames[config.FrutigerFontName]= replacementSettings.Frutiger_FontName;
            mappedFontNames[config.RockFontName]    = replacementSettings.Rock_FontName;

            // all input materials to the according active system materials fonts
            for (int j = 0; j < config.CoreSans_Materials.Length; j++)
            {
                // Suffixes are paired by index; configured suffixes beyond the length of the
                // replacement list stay unmapped and fall through to generated materials.
                if (j >= replacementSettings.CoreSans_Materials.Length)
                {
                    break;
                }

                // For example, configured font "FontA", suffix " Shadow" and replacement suffix "
                // Glow" map "FontA Shadow" to " Glow". GetMaterialReplacement then returns the
                // material "FontB Glow" when FontB is the replacement font.
                mappedFontMaterialNames[config.CoreSansFontName + config.CoreSans_Materials[j]] = replacementSettings.CoreSans_Materials[j];
            }

            for (int j = 0; j < config.Frutiger_Materials.Length; j++)
            {
                if (j >= replacementSettings.Frutiger_Materials.Length)
                {
                    break;
                }

                mappedFontMaterialNames[config.FrutigerFontName + config.Frutiger_Materials[j]] = replacementSettings.Frutiger_Materials[j];
            }

            for (int j = 0; j < config.Rock_Materials.Length; j++)
            {
                if (j >= replacementSettings.Rock_Materials.Length)
                {
                    break;
                }

                mappedFontMaterialNames[config.RockFontName + config.Rock_Materials[j]] = replacementSettings.Rock_Materials[j];
            }
        }

        /// <summary>
        /// Parse LanguageFile and prepare dictionary
        /// </summary>
        private static void ParseLoadedLocaFile(TextAsset asset)
        {
            string tmpLanguage;
            LanguageVersion tmpLanguageVersion;
            IDictionary<string, string> tmpTranslations;
            // Decodes the language, version and translation table from the asset bytes, and
            // initialises Localize with them and a FarmFormatter.
            BinarySerializer.Deserialize(asset.bytes, out tmpLanguage, out tmpLanguageVersion, out tmpTranslations);
            Localize.Init(tmpTranslations, tmpLanguage, tmpLanguageVersion, new FarmFormatter());
        }

        /// <summary>
        /// Wraps the bundle request so the font is stored in loadedFonts under the requested name
        /// before the returned promise resolves.
        /// </summary>
        private static IPromise LoadFont(string assetName)
        {
            Promise promise = new Promise();
            AssetBundleService.Get<TMP_FontAsset>(assetName).Then(asset =>
                     {
                         loadedFonts[assetName] = asset;
                         promise.Resolve();

                     }, promise.Reject);
            
            return promise;
        }

        /// <summary>
        /// Requests one material per suffix, named font name plus suffix, and stores them all by
        /// Material.name once every request has resolved. A single failure rejects the set and
        /// stores none.
        /// </summary>
        private static IPromise LoadMaterials( string fontName, IReadOnlyList<string> materialSuffixes)
        {
            Promise promise = new Promise();

            IPromise<Material>[] assetPromises = new IPromise<Material>[materialSuffixes.Count];

            for (int i = 0; i < materialSuffixes.Count; i++)
            {
                // HACK that allows for the resourced material to be used without asset bundle depedency
                if (materialSuffixes[i] == " Material")
                {
                    AssetBundlePromise<Material> bundlePromise = new AssetBundlePromise<Material>();
                    // Uses the font's own material, which requires LoadFont for this font to have
                    // finished; InitFontAssets ensures that by loading materials only after all
                    // fonts.
                    bundlePromise.Resolve(loadedFonts[fontName].material);
                    assetPromises[i] = bundlePromise;
                }
                else
                {
                    assetPromises[i] = AssetBundleService.Get<Material>(fontName + materialSuffixes[i]);
                }
            }
            
            Promise<Material>.All(assetPromises).Then(list =>
            {
                for (int i = 0; i < list.Count; i++)
                {
                    // Keys are the assets' own names, which GetMaterialReplacement looks up as
                    // font name plus suffix.
                    loadedMaterials[list[i].name] = list[i];
                }
                promise.Resolve();
            }, promise.Reject);
            
            return promise;
        }

        /// <summary>
        /// Same as loading a default font, but also adds currency font
        /// </summary>
        private static IPromise LoadCurrencyFont(string assetName)
        {
            // Fonts loaded here go only into loadedFallbackFontAssets and are not added to
            // loadedFonts.
            Promise promise = new Promise();
            
            AssetBundleService.Get<TMP_FontAsset>(assetName).Then(asset =>
            {
                if (loadedFallbackFontAssets == null)
                {
                    loadedFallbackFontAssets = new List<TMP_FontAsset>(1);
                }

                loadedFallbackFontAssets.Add(asset);
                promise.Resolve();
            }, promise.Reject);
            
            return promise;
        }

        /// <summary>
        /// Adds one entry per configured replacement. A later entry for the same character
        /// overwrites an earlier one, and entries from a previous call are not removed.
        /// </summary>
        private static void InitCharacterReplacements()
        {
            for (int i = 0; i < config.CurrencyReplacements.Length; i++)
            {
                AvailableLanguagesConfiguration.CurrencySymbolReplacement data = config.CurrencyReplacements[i];
                char key = Convert.ToChar(data.IsoCode);
                characterReplacements[key] = data.Replacement;
            }
        }

        /// <summary>
        /// Swaps a world-space text's font and material for the active replacement, returning true
        /// when it did. A font whose name is already a key of loadedFonts counts as replaced, so
        /// repeated calls on one instance return false. Any other font name must be a key of
        /// mappedFontNames.
        /// </summary>
        public static bool DoFontReplacement(TextMeshPro instance)
        {
            // replacement settings are null for any case the siren/package is missing
            if (replacementSettings == null)
            {
                return false;
            }

            // already done, move along
            if (loadedFonts.ContainsKey(instance.font.name))
            {
                return false;
            }

            // store current material and its name
            Material currentMaterial = instance.fontSharedMaterial;
            string currentMaterialName = currentMaterial.name;

            // For example, size 24 gives an auto-size range of 18 to 24, and size 12 gives 12 to
            // 12; texts with page overflow or auto sizing already on are left alone.
            if (instance.overflowMode != TextOverflowModes.Page && !instance.enableAutoSizing)
            {
                float originalSize = instance.fontSize;
                instance.fontSizeMin = Mathf.Min(originalSize, FONT_AUTO_SIZING_MIN);
                instance.fontSizeMax = originalSize;
                instance.enableAutoSizing = true;
            }

            // apply current font asset as map lookup
            instance.font = loadedFonts[mappedFontNames[instance.font.name]];
            // apply now matching material, either via regular approach or via generated shared instances
            instance.fontSharedMaterial = GetMaterialReplacement(instance.font.name, currentMaterial);
            
            // set render to dirty (well to the set)
            instance.renderer.sharedMaterial = instance.fontSharedMaterial;
            
            // return true in any case
            return true;
        }

        /// <summary>
        /// UI-canvas counterpart of the overload above; it sets the shared material but does not
        /// touch a renderer.
        /// </summary>
        public static bool DoFontReplacement(TextMeshProUGUI instance)
        {
            // replacement settings are null for any case the siren/package is missing
            if (replacementSettings == null)
            {
                return false;
            }

            // already done, move along
            if (loadedFonts.ContainsKey(instance.font.name))
            {
                return false;
            }
            
            // Same auto-sizing rule as the world-space overload.
            if (instance.overflowMode != TextOverflowModes.Page && !instance.enableAutoSizing)
            {
                float originalSize = instance.fontSize;
                instance.fontSizeMin = Mathf.Min(originalSize, FONT_AUTO_SIZING_MIN);
                instance.fontSizeMax = originalSize;
                instance.enableAutoSizing = true;
            }
            
            Material originalSharedMaterial =  instance.fontSharedMaterial;

            string fontName = mappedFontNames[instance.font.name];
            instance.font = loadedFonts[fontName];
            // The new font is assigned first, so GetMaterialReplacement receives the replacement
            // font's name.
            instance.fontSharedMaterial = GetMaterialReplacement(instance.font.name, originalSharedMaterial);

            // return true in any case
            return true;
        }

        /// <summary>
        /// Returns the material to use with fontName in place of originalMaterial. This is a
        /// preloaded material when the original name is in mappedFontMaterialNames, and otherwise a
        /// cached or newly made clone.
        /// </summary>
        public static Material GetMaterialReplacement(string fontName, Material originalMaterial)
        {

            string originalMaterialName = originalMaterial.name;
            if (mappedFontMaterialNames.TryGetValue(originalMaterialName, out var materialName))
            {
                // Expects the material named font name plus mapped suffix to have been loaded by
                // LoadMaterials.
                return loadedMaterials[fontName+materialName];
            }

            string stringKey = fontName + originalMaterialName;
            if (generatedMaterials.TryGetValue(stringKey, out var generatedMaterial))
            {
                return generatedMaterial;
            }

            // The clone keeps the original's shader settings but samples the new font's atlas. It
            // is held in generatedMaterials and reused for every text with the same font and
            // original material.
            generatedMaterial = new Material(originalMaterial) { mainTexture = loadedFonts[fontName].atlas };
            
            if (shaderOutlineWidthId < 0)
            {
                shaderOutlineWidthId = Shader.PropertyToID("_OutlineWidth");
            }
            
            float outlineWidth = generatedMaterial.GetFloat(shaderOutlineWidthId);
            // Outline width and face dilation are both halved; for example, an outline of 0.2
            // becomes 0.1.
            generatedMaterial.SetFloat(shaderOutlineWidthId,  outlineWidth * 0.5f);

            if (shaderFaceDilateId < 0)
            {
                shaderFaceDilateId = Shader.PropertyToID("_FaceDilate");
            }
            
            float faceDilate = generatedMaterial.GetFloat(shaderFaceDilateId);
            generatedMaterial.SetFloat(shaderFaceDilateId,  faceDilate * 0.50f);

            generatedMaterials[stringKey] = generatedMaterial;

            return generatedMaterial;

        }

        /// <summary>
        /// Finds the first character that has a replacement, replaces every occurrence of it, and
        /// starts over on the new string until no key character remains. For example, with 'X'
        /// mapped to "ABC", "X5X" becomes "ABC5ABC" after one pass, and the second pass returns it
        /// unchanged.
        /// </summary>
        public static string ConvertPriceString(string priceString)
        {
            for (int i = 0; i < priceString.Length; i++)
            {
                char key = priceString[i];
                if (characterReplacements.ContainsKey(key))
                {
                    priceString = priceString.Replace(key + string.Empty, characterReplacements[key]);
                    return ConvertPriceString(priceString);
                }
            }

            return priceString;
        }

    }
}
