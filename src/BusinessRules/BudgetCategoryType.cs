/*
 * Pairs a category-type enum value with a display name; the parameterless constructor starts at
 * CategoryTypeEnum.Unknown and an empty name rather than null.
 */
using System;
using TeltaTec.DataAccess;

namespace TeltaTec.BusinessRules
{
    public class BudgetCategoryType
    {
        public CategoryTypeEnum CategoryTypeID { get; set; }
        public String CategoryTypeName { get; set; }
        public BudgetCategoryType()
        {
            this.CategoryTypeID = CategoryTypeEnum.Unknown;
            this.CategoryTypeName = String.Empty;
        }
        public BudgetCategoryType(CategoryTypeEnum id, String name)
        {
            this.CategoryTypeID = id;
            this.CategoryTypeName = name;
        }
    }
}
