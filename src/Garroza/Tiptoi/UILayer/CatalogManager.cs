/*
 * Scene object that owns the catalog accessor and data converter. It rebuilds the accessor's maps
 * when a new catalog arrives and then notifies listeners through a static event. Wake must run
 * before UpdateCatalog or any accessor use, because both objects are created there.
 */
using System;
using System.Collections.Generic;
using Garroza.Tiptoi.BusinessLayer;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer {
public class CatalogManager : MonoBehaviour {
  static CatalogManager _instance;
  public static event Action OnCatalogUpdate;
  CatalogAccessor _accessor;
  CatalogDataConverter _dataConverter;
  public CatalogAccessor Accessor => _accessor;
  public CatalogDataConverter DataConverter => _dataConverter;

  public void Wake() {
    _accessor = new CatalogAccessor();
    _dataConverter = new CatalogDataConverter();
    _accessor.Wake();
  }

  /// <summary>
  /// The event is raised only after the maps are rebuilt, so handlers see the new data.
  /// </summary>
  public void UpdateCatalog(Catalog catalog) {
    _accessor.Process(catalog);
    OnCatalogUpdate?.Invoke();
  }

  /// <summary>
  /// Categories in the intersection come first, followed by the remaining ones from the exclusion.
  /// For example, if the intersection is [c, a] and the exclusion is [b], the result is [c, a, b].
  /// </summary>
  public List<string> GetCustomSortedProductCategories() {
    var productCategories = _accessor.GetAllProductCategories();
    var intersection = CategoryUtility.GetCustomSortedCatalogIntersection(productCategories);
    var exclusion = CategoryUtility.GetExclusion(productCategories, intersection);

    var result = new List<string>(intersection);
    result.AddRange(exclusion);
    return result;
  }

  /// <summary>
  /// Instance stays null until this is called.
  /// </summary>
  public void DeclareAsSingleton() { _instance = this; }
  public static CatalogManager Instance => _instance;
}
}
