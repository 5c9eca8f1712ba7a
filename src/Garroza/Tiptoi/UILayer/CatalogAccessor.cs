/*
 * Lookup layer over the catalog held by the manager controller. Wake creates empty maps so that
 * lookups work before any catalog arrives. Process rebuilds four maps from the current catalog:
 * product and audio by id, and product and audio ids by category. The getters then read those maps
 * or query the catalog directly.
 */
using System.Collections.Generic;
using System.Linq;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.UILayer {
public class CatalogAccessor {
  Dictionary<string, Product> _idToProduct;
  Dictionary<string, AudioProduct> _idToAudio;
  Dictionary<string, List<string>> _productIdsByCategory;
  Dictionary<string, List<string>> _audioIdsByCategory;

  /// <summary>
  /// Must run before any getter; until then the dictionaries are null.
  /// </summary>
  public void Wake() {
    _idToProduct = new Dictionary<string, Product>();
    _idToAudio = new Dictionary<string, AudioProduct>();
    _productIdsByCategory = new Dictionary<string, List<string>>();
    _audioIdsByCategory = new Dictionary<string, List<string>>();
  }

  /// <summary>
  /// Reads the catalog from the Catalog property rather than from the argument. Each map is
  /// replaced by a new dictionary, so data from the previous catalog is dropped.
  /// </summary>
  public void Process(Catalog catalog) {
    MapIdsToProducts();
    MapIdsToAudioProducts();
    MapProductIdsToCategories();
    MapAudioIdsToCategories();
  }

  void MapIdsToProducts() {
    _idToProduct = new Dictionary<string, Product>();
    foreach (var product in Catalog.Get().Products) {
      // Dictionary.Add throws ArgumentException on a duplicate id, which stops the rest of
      // Process.
      _idToProduct.Add(product.Id, product);
    }
  }

  void MapIdsToAudioProducts() {
    _idToAudio = new Dictionary<string, AudioProduct>();
    foreach (var audioProduct in Catalog.Get().Audios) {
      _idToAudio.Add(audioProduct.Id, audioProduct);
    }
  }

  void MapProductIdsToCategories() {
    _productIdsByCategory = new Dictionary<string, List<string>>();
    foreach (var product in Catalog.Get().Products) {
      // A category seen for the first time gets a new list. The ids keep catalog order, so
      // products A and B tagged "x" give x → [A, B].
      foreach (var hashTag in product.Categories) {
        if (!_productIdsByCategory.ContainsKey(hashTag)) {
          _productIdsByCategory.Add(hashTag, new List<string>());
        }

        _productIdsByCategory[hashTag].Add(product.Id);
      }
    }
  }

  void MapAudioIdsToCategories() {
    _audioIdsByCategory = new Dictionary<string, List<string>>();
    foreach (var audio in Catalog.Get().Audios) {
      foreach (var hashTag in audio.Categories) {
        if (!_audioIdsByCategory.ContainsKey(hashTag)) {
          _audioIdsByCategory.Add(hashTag, new List<string>());
        }

        _audioIdsByCategory[hashTag].Add(audio.Id);
      }
    }
  }

  /// <summary>
  /// Indexing a Dictionary with an unknown id throws KeyNotFoundException, both here and in the
  /// list overloads.
  /// </summary>
  public Product GetProduct(string id) { return _idToProduct[id]; }

  public List<Product> GetProducts(List<string> ids) {
    return ids.Select(t => _idToProduct[t]).ToList();
  }

  public List<Product> GetProducts() {
    return _idToProduct.Values.ToList();
  }

  public List<string> GetAllProductCategories() {
    return _productIdsByCategory.Keys.ToList();
  }

  List<Product> GetLocalProducts() {
    return Catalog.Get().Products.Where(x => x.IsLocal).ToList();
  }

  /// <summary>
  /// Without a connected pen the exclusion list is empty, so every local product is returned.
  /// Matching against the pen's installed products uses Product equality through Contains.
  /// </summary>
  public List<Product> GetExclusiveLocalProducts() {
    var penProducts = TiptoiServices.CurrentPen.IsPresent ? TiptoiServices.CurrentPen.Get().InstalledProducts : new List<Product>();

    return GetLocalProducts().Where(x => !penProducts.Contains(x)).ToList();
  }

  public AudioProduct GetAudio(string id) { return _idToAudio[id]; }

  public List<AudioProduct> GetAudios(List<string> ids) {
    var result = new List<AudioProduct>();
    for (var i = 0; i < ids.Count; i++) {
      result.Add(_idToAudio[ids[i]]);
    }

    return result;
  }

  public List<AudioProduct> GetAudios() {
    return _idToAudio.Values.ToList();
  }

  /// <summary>
  /// Returns each non-empty series name once, in first-seen order. The list is empty when no
  /// catalog is present.
  /// </summary>
  public List<string> GetAllAudioSeries() {
    if (Catalog.IsPresent)
      return Catalog.Get().Audios
                    .Where(x => !string.IsNullOrEmpty(x.Series))
                    .Select(x => x.Series)
                    .Distinct().ToList();

    return new List<string>();
  }

  public Optional<Catalog> Catalog => TiptoiServices.ManagerController.Catalog;
}
}
